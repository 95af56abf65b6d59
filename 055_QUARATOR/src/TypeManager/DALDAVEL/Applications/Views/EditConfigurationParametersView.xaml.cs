using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the edit form of one configuration parameter: its identifier, keys and flags, the OK and close buttons
    /// </summary>
    public partial class EditConfigurationParametersView : RContentControl
    {
        public EditConfigurationParametersView()
        {
            InitializeComponent();
        }
    }
}
