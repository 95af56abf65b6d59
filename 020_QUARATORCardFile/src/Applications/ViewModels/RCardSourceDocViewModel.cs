using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile.Applications.ViewModels
{
    /// <summary>
    /// Model of the screen of a card source document that the operation creates and selects
    /// </summary>
    public class RCardSourceDocViewModel : RBaseEditablePhaseViewModel
    {
        public RCardSourceDocViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
