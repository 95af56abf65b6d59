using QUARATOR.Core;

namespace QUARATOR.TypeManager.Common
{
    /// <summary>
    /// An analytical sign (report column) of a named list of choice with the value chosen for it
    /// when the list is tested: one of the column's available values or a value typed by hand.
    /// </summary>
    public class RNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue : ObservableObject
    {
        private readonly RNamedListOfChoiceReportQueryColumn m_Column;
        private RNamedListOfChoiceReportQueryColumnAvailableValue m_SelectedAvailableValue;
        private string m_SelectedAvailableValueByHand;
        private bool m_IsSelectedAvailableValueByHand;

        public RNamedListOfChoiceReportQueryColumnWithSelectedAvailableValue(RNamedListOfChoiceReportQueryColumn column)
        {
            m_Column = column;
        }

        /// <summary>
        /// The report column.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumn Column
        {
            get { return m_Column; }
        }

        /// <summary>
        /// The available value chosen from the column's list.
        /// </summary>
        public RNamedListOfChoiceReportQueryColumnAvailableValue SelectedAvailableValue
        {
            get { return m_SelectedAvailableValue; }
            set
            {
                m_SelectedAvailableValue = value;
                RaisePropertyChanged(() => SelectedAvailableValue);
            }
        }

        /// <summary>
        /// The value typed by hand.
        /// </summary>
        public string SelectedAvailableValueByHand
        {
            get { return m_SelectedAvailableValueByHand; }
            set
            {
                m_SelectedAvailableValueByHand = value;
                RaisePropertyChanged(() => SelectedAvailableValueByHand);
            }
        }

        /// <summary>
        /// The value is typed by hand instead of chosen from the list.
        /// </summary>
        public bool IsSelectedAvailableValueByHand
        {
            get { return m_IsSelectedAvailableValueByHand; }
            set
            {
                m_IsSelectedAvailableValueByHand = value;
                RaisePropertyChanged(() => IsSelectedAvailableValueByHand);
            }
        }
    }
}
