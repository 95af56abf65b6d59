using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the phase that creates a remittance through the union provider
    /// </summary>
    public class UnionProviderRemittanceCreatorViewModel : RBaseEditablePhaseViewModel
    {
        public UnionProviderRemittanceCreatorViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
