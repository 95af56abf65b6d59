using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the list form of the bank's configuration parameters: its title and the close button
    /// </summary>
    public partial class ListConfigurationParametersView : RContentControl
    {
        public ListConfigurationParametersView()
        {
            InitializeComponent();
        }
    }
}
