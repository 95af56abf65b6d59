using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the list form of the bank's configuration parameters
    /// </summary>
    internal class ListConfigurationParametersViewModel : RBaseEditablePhaseViewModel
    {
        public ListConfigurationParametersViewModel(IActivity activity)
            : base(activity)
        {
        }
    }
}
