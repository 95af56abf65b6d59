using QUARATOR.Activity.Core;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of the list form of the bank's configuration parameters: the T81 rows of the
    /// constant type that the bank activity names; none when it names no type
    /// </summary>
    internal class ListConfigurationParametersViewModel : RBaseEditablePhaseViewModel
    {
        public ListConfigurationParametersViewModel(IActivity activity)
            : base(activity)
        {
            NumberWrapper id = ((EditConfigurationParametersBankActivity)activity).IdConfigurationParameters;
            if (id == null || id.Value == null)
            {
                ConfigurationParameters = new RUserCollection(false);
                return;
            }
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                ConfigurationParameters = new RUserCollection((RUserCollectionTypes)(int)id.Value.Value, provider, false);
            }
        }

        /// <summary>
        /// Rows of the constant type: numeric key (ID), string key, long and short descriptions
        /// </summary>
        public RUserCollection ConfigurationParameters { get; private set; }
    }
}
