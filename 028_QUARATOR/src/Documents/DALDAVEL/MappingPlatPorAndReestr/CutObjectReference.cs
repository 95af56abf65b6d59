/*
 * Defines an object reference subtype that adds no members and passes its decimal id and long type
 * id straight to RObjectReference.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Contextus;
using QUARATOR.Core.ObjectReference;
using QUARATOR.Core.ObjectModel.MetaStructure;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr
{
    public class CutObjectReference: RObjectReference
    {
        public CutObjectReference(Decimal id, Int64 typeId)
            : base(id, typeId)
        {
        }

    }
}
