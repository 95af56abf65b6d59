using System.Windows.Controls;

namespace QUARATOR.Controls.Xaml.UserSettingAdapter
{
    /// <summary>
    /// View of the save-settings dialog: the setting's name (new or one of the saved ones), the
    /// default and run-without-filter flags, and the save and cancel buttons
    /// </summary>
    public partial class RSaveUserSettingDialogView : UserControl
    {
        public RSaveUserSettingDialogView()
        {
            InitializeComponent();
        }
    }
}
