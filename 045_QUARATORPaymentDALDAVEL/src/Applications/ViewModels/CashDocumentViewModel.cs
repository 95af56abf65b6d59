using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the phase that enters a cash document
    /// </summary>
    public class CashDocumentViewModel : RBaseEditablePhaseViewModel
    {
        public CashDocumentViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
