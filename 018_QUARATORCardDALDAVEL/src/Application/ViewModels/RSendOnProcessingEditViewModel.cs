using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    /// <summary>
    /// Model of the screen of the messages sent on processing
    /// </summary>
    public class RSendOnProcessingEditViewModel : RBaseEditablePhaseViewModel
    {
        public RSendOnProcessingEditViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
