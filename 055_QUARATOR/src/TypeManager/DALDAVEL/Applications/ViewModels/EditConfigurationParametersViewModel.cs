using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the edit form of one configuration parameter; the single parameter activity
    /// hands it the parameter's identifier, keys and flags
    /// </summary>
    internal class EditConfigurationParametersViewModel : RBaseEditablePhaseViewModel
    {
        public EditConfigurationParametersViewModel(IActivity activity)
            : base(activity)
        {
        }

        public EditConfigurationParametersViewModel(IActivity activity, decimal id, decimal? numberKey, string stringKey, bool flagNew, bool flagReadOnly)
            : base(activity)
        {
            IdConfigurationParameters = id;
            NumberKeyConfigurationParameter = numberKey;
            StringKeyConfigurationParameter = stringKey;
            FlagNewConfigurationParameter = flagNew;
            FlagReadOnlyConfigurationParameter = flagReadOnly;
        }

        public decimal IdConfigurationParameters { get; private set; }

        public decimal? NumberKeyConfigurationParameter { get; private set; }

        public string StringKeyConfigurationParameter { get; private set; }

        public bool FlagNewConfigurationParameter { get; private set; }

        public bool FlagReadOnlyConfigurationParameter { get; private set; }
    }
}
