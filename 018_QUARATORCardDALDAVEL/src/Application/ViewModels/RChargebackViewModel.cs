using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Model of the chargeback screen of an original card transaction
    /// </summary>
    public class RChargebackViewModel : RBaseEditablePhaseViewModel
    {
        public RChargebackViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
