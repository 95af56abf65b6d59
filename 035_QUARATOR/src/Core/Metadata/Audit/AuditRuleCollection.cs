using System.Collections.Generic;
using System.ComponentModel;
using QUARATOR.Collection;

namespace QUARATOR.Core.Metadata.Audit
{
    /// <summary>
    /// Audit rules of a type.
    /// </summary>
    public class AuditRuleCollection : ObservableCollectionWithViewFactory<IAuditRule>, IAuditRuleCollection
    {
        public AuditRuleCollection()
        {
        }

        /// <summary>
        /// First rule with the given ID, or null.
        /// </summary>
        public IAuditRule FindByID(decimal id)
        {
            foreach (IAuditRule rule in this)
            {
                if (rule.ID == id)
                {
                    return rule;
                }
            }
            return null;
        }

        /// <summary>
        /// First rule with the given name, compared without case, or null.
        /// </summary>
        public IAuditRule FindByName(string name)
        {
            foreach (IAuditRule rule in this)
            {
                if (string.Compare(rule.Name, name, true) == 0)
                {
                    return rule;
                }
            }
            return null;
        }

        /// <summary>
        /// The view hides deleted rules and orders the rest by ID, as for validation rules.
        /// </summary>
        protected override ICollectionView VirtCreateView()
        {
            RBaseObjectNonDeletedCollectionView view = new RBaseObjectNonDeletedCollectionView(this);
            view.SortDescriptions.Add(new SortDescription("ID", ListSortDirection.Ascending));
            return view;
        }
    }
}
