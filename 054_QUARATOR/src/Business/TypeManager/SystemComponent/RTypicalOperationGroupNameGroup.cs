/*
 * A grouping node for typical operation components that share one group description.
 * RTypicalOperationsGroup fills its SubComponents directly, so its own loader returns an empty
 * collection and the node refuses new children.
 */
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Группа наименований типовых операций
    /// </summary>
    internal class RTypicalOperationGroupNameGroup : RTypicalSystemComponentGroup
    {
        protected internal RTypicalOperationGroupNameGroup(string name)
            : base(false)
        {
            this.Name = name;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Shares the TypicalOperation type ID with the operations placed inside it.
            this.SetTypeID(RObjectStandardTypes.TypicalOperation);
        }

        public override bool IsCanAddChild { get { return false; } }

        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            return new RTypicalSystemComponentCollection();
        }
    }
}
