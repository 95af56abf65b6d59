/*
 * Adds no members to RObjectReference; its constructor passes id and typeId straight to the base.
 */
using QUARATOR.Common;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr.AdvMappingPlatPorAndReestr
{
    public class CutObjectReference: RObjectReference
    {
        public CutObjectReference(decimal id, long typeId) : base(id, typeId)
        {
        }
    }
}
