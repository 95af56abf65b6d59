using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// A node of the edited tree of a named list of choice; it shows and edits one branch
    /// (<see cref="RNamedListOfChoiceItem"/>).
    /// </summary>
    public class RNamedListActionedMenuItem : RBaseVisualViewModelTreeItemWithObject
    {
        private RNamedListOfChoice m_NamedListOfChoice;

        public RNamedListActionedMenuItem()
        {
        }

        public RNamedListActionedMenuItem(RNamedListOfChoiceItem item)
            : base(item)
        {
        }

        /// <summary>
        /// The branch shown; created empty on first read.
        /// </summary>
        public override RHierarchicalObject Item
        {
            get
            {
                if (m_Item == null)
                    m_Item = new RNamedListOfChoiceItem();
                return m_Item;
            }
            set
            {
                m_Item = value;
                RaisePropertyChanged("Item");
            }
        }

        private RNamedListOfChoiceItem ListItem
        {
            get { return (RNamedListOfChoiceItem)Item; }
        }

        /// <summary>
        /// The list the branch belongs to; its report of analytical signs gives the branch's
        /// column.
        /// </summary>
        public RNamedListOfChoice NamedListOfChoice
        {
            get { return m_NamedListOfChoice ?? ListItem.NamedListOfChoice; }
            set
            {
                m_NamedListOfChoice = value;
                if (value != null)
                    ListItem.NamedListOfChoice = value;
                RaisePropertyChanged("NamedListOfChoice");
            }
        }

        public string Name
        {
            get { return Item.Name; }
            set
            {
                Item.Name = value;
                RaisePropertyChanged("Name");
                RaisePropertyChanged("Header");
            }
        }

        public string BranchEnterCondition
        {
            get { return ListItem.BranchEnterCondition; }
            set
            {
                ListItem.BranchEnterCondition = value;
                RaisePropertyChanged("BranchEnterCondition");
            }
        }

        public RTypesBranchEnterCondition TypeOfBranchEnterCondition
        {
            get { return ListItem.TypeOfBranchEnterCondition; }
            set
            {
                ListItem.TypeOfBranchEnterCondition = value;
                RaisePropertyChanged("TypeOfBranchEnterCondition");
            }
        }

        public string ShortNameOfAnaliticalSign
        {
            get { return ListItem.ShortNameOfAnaliticalSign; }
            set
            {
                ListItem.ShortNameOfAnaliticalSign = value;
                RaisePropertyChanged("ShortNameOfAnaliticalSign");
                RaisePropertyChanged("AnaliticSignReportQueryColumn");
            }
        }

        /// <summary>
        /// The report column the branch's condition is checked on; null when none is set.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumn AnaliticSignReportQueryColumn
        {
            get
            {
                if (string.IsNullOrEmpty(ShortNameOfAnaliticalSign))
                    return null;
                return new RNamedListOfChoiceReportQueryColumn(ShortNameOfAnaliticalSign, NamedListOfChoice.ShortNameOfReportWithAnaliticalSignsSet);
            }
            set
            {
                ShortNameOfAnaliticalSign = value == null ? null : value.ShortName;
            }
        }

        /// <summary>
        /// The result the branch gives.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValue ResultColumn
        {
            get { return ListItem.CurrentResultColumn; }
            set
            {
                ListItem.CurrentResultColumn = value;
                RaisePropertyChanged("ResultColumn");
            }
        }

        /// <summary>
        /// The results of the branch, for a list with several results per branch.
        /// </summary>
        public RNamedListOfChoiceResultAvailableValuesCollection ResultsCollection
        {
            get { return ListItem.ResultsCollection; }
            set
            {
                ListItem.ResultsCollection = value;
                RaisePropertyChanged("ResultsCollection");
            }
        }
    }
}
