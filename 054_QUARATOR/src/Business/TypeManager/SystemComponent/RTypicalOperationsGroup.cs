/*
 * Builds the "Типовые операции" node. It loads typical operations through
 * RRootComponentsLoadService for the TypicalOperation type, wraps each in an
 * RTypicalOperationComponent, and returns them grouped under RTypicalOperationGroupNameGroup nodes
 * by group description. Children cannot be added through this node.
 */
using System.Collections.Generic;
using QUARATOR.Business.TypeManager.SystemComponent.Internal.Service;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.TypeManager.SystemComponent
{
    /// <summary>
    /// Типовые операции
    /// </summary>
    internal class RTypicalOperationsGroup : RTypicalSystemComponentGroup
    {
        internal RTypicalOperationsGroup()
            : base(false) { }

        protected override void Initialize()
        {
            base.Initialize();

            this.SetTypeID(RObjectStandardTypes.TypicalOperation);
            this.Name = "Типовые операции";
        }

        public override bool IsCanAddChild { get { return false; } }

        protected override RTypicalSystemComponentCollection VirtGetSubComponents()
        {
            RTypicalSystemComponentCollection col_ret = new RTypicalSystemComponentCollection();

            // The provider taken from the pool is disposed once all rows are read, before grouping
            // starts.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                var service = new RRootComponentsLoadService(RObjectStandardTypes.TypicalOperation);
                if (service != null)
                {
                    // The reader is read row by row; each row loads one RTypicalOperation, which
                    // is then wrapped as a component.
                    using (var reader = service.GetDataReader(provider))
                    {
                        while (reader.Read())
                        {
                            ITypicalOperation child = new RTypicalOperation();
                            child.Load(reader);
                            var systemChild = new RTypicalOperationComponent(child);
                            col_ret.Add(systemChild);
                        }
                    }
                }
            }

            var group = new RTypicalSystemComponentCollection();
            // Keys use the default case-sensitive comparer, so descriptions that differ only in
            // case form separate groups.
            Dictionary<string, RTypicalOperationGroupNameGroup> pairs = new Dictionary<string, RTypicalOperationGroupNameGroup>();
            // IDs follow first appearance. For example, descriptions "X", blank, "Y", "X" give the
            // groups X=1, "<Нет>"=2 and Y=3.
            decimal gid = 1;

            foreach (RTypicalOperationComponent component in col_ret)
            {
                RTypicalOperationGroupNameGroup gr = null;
                string groupname = component.TypicalOperation.GroupDescription;
                // Null, empty and whitespace-only descriptions all share the "<Нет>" group.
                if (string.IsNullOrWhiteSpace(groupname))
                { groupname = "<Нет>"; }

                if (!pairs.TryGetValue(groupname, out gr))
                {
                    gr = new RTypicalOperationGroupNameGroup(groupname);
                    gr.ID = gid;
                    pairs.Add(groupname, gr); group.Add(gr);
                    gid++;
                }
                gr.SubComponents.Add(component);
            }

            // Only the group nodes are returned; the operations are reached through each group's
            // SubComponents.
            return group;
        }
    }
}
