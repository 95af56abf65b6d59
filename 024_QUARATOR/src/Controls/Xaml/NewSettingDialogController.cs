using System;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml.Settings;
using QUARATOR.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Controls.Xaml
{
    public class NewSettingDialogController
    {
        NewSettingDialog NewSettingDialogView = null;

        /// <summary>
        /// Raised after the dialog window is closed, passing on the original sender.
        /// </summary>
        public event EventHandler Closing;

        public NewSettingDialogController(Window win, FrameworkElement Form, decimal CurrentSettingID, RSettingCollection SettingCollection)
        {
        }

        void Model_Closing(object sender, EventArgs e)
        {
            NewSettingDialogView.Close();
            if (Closing != null)
                Closing(sender, new EventArgs()); 
        }
    }
}
