using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.DALDAVEL.Presentation
{
    /// <summary>
    /// Model of the calendar screen
    /// </summary>
    internal class RCalendarDateViewModel : RBaseEditablePhaseViewModel
    {
        public RCalendarDateViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
