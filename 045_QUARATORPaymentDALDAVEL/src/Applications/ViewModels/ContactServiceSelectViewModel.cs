using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the phase that chooses a service of the remittance system
    /// </summary>
    public class ContactServiceSelectViewModel : RBaseEditablePhaseViewModel
    {
        public ContactServiceSelectViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
