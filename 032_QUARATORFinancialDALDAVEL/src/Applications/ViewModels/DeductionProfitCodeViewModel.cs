/*
 * Bindable pair of a check flag and a profit code; every property assignment, including those made
 * by the two-value constructor, raises a change notification through ObservableObject so bound
 * views stay in step.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    using QUARATOR.Core;

    public class DeductionProfitCodeViewModel : ObservableObject
    {
        private bool m_IsChecked;
        private string m_ProfitCode;

        public DeductionProfitCodeViewModel()
            : base()
        {
        }

        /// <summary>
        /// Goes through the property setters rather than the fields, so construction already raises
        /// IsChecked and ProfitCode notifications.
        /// </summary>
        public DeductionProfitCodeViewModel(bool isChecked, string profitCode)
        {
            IsChecked = isChecked;
            ProfitCode = profitCode;
        }

        public bool IsChecked
        {
            get { return m_IsChecked; }
            set
            {
                m_IsChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        public string ProfitCode
        {
            get { return m_ProfitCode; }
            set
            {
                m_ProfitCode = value;
                RaisePropertyChanged(() => ProfitCode);
            }
        }
    }
}
