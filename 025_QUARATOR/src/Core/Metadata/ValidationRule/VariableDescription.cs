/*
 * A variable description without nested elements: StructureElements returns a new empty list on
 * every read, so additions to it are not kept.
 */
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Domain;
using QUARATOR.Localization;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.Metadata.ValidationRule
{
    class VariableDescription : NamedValueDescription, IVariableDescription
    {
        public virtual System.Collections.Generic.ICollection<IVariableDescription> StructureElements
        {
            get
            {
                return new System.Collections.Generic.List<IVariableDescription>();
            }
        }
    }

}
