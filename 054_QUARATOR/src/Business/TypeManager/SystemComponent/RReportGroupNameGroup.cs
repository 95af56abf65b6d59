/*
 * A grouping node for report components that share one group name. RReportGroup fills its
 * SubComponents directly, so its own loader returns an empty collection and the node refuses new
 * children.
 */
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Системный компонент группы отчетов
    /// </summary>
    internal class RReportGroupNameGroup : RTypicalSystemComponentGroup
    {
        protected internal RReportGroupNameGroup(string name)
            : base(false)
        {
            this.Name = name;
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Uses the Report type ID, the same as the report components placed beneath it.
            this.SetTypeID(RObjectStandardTypes.Report);
        }

        public override bool IsCanAddChild { get { return false; } }

        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            return new RTypicalSystemComponentCollection();
        }
    }
}
