using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the typical named list of choice form
    /// </summary>
    public class RTypicalNamedListOfChoiceViewModel : RBaseEditablePhaseViewModel
    {
        public RTypicalNamedListOfChoiceViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
