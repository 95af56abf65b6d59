using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the phase that shows and edits a payment template
    /// </summary>
    public class PaymentTemplateEditViewModel : RBaseEditablePhaseViewModel
    {
        public PaymentTemplateEditViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
