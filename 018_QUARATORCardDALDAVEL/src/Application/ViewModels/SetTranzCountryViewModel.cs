using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Model of the screen of the assignment of the transit country to transactions
    /// </summary>
    public class SetTranzCountryViewModel : RBaseEditablePhaseViewModel
    {
        public SetTranzCountryViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
