using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the phase that enters the source document of a cash order
    /// </summary>
    public class CashOrderPaymentSourceDocViewModel : RBaseEditablePhaseViewModel
    {
        public CashOrderPaymentSourceDocViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
