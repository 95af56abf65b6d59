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

        /// <summary>
        /// Shows the dialog over the window; on save the form's present look is saved as a new setting
        /// of the collection, a copy of the current one's styles (also one made by changes and not yet
        /// saved) under the name, comment and flags entered (for all users the setting has no employee).
        /// </summary>
        public NewSettingDialogController(Window win, FrameworkElement Form, RSetting CurrentSetting, RSettingCollection SettingCollection)
        {
            NewSettingDialogView = new NewSettingDialog { Owner = win };
            NewSettingDialogView.Cancel.Click += Model_Closing;
            NewSettingDialogView.Ok.Click += (sender, e) =>
            {
                RSetting setting = CurrentSetting != null ? CurrentSetting.Clone() : new RSetting(0, string.Empty, SettingCollection.FOID, null, null, null, null, 0, string.Empty);
                setting.ID = 0;
                // The copied styles are the new setting's own rows.
                foreach (RStyle style in setting.StyleList)
                {
                    style.ID = 0;
                    style.New = true;
                }
                setting.Name = NewSettingDialogView.Name.Text;
                setting.COMM = NewSettingDialogView.Comment.Text;
                setting.IsDefault = NewSettingDialogView.defaultSetting.IsChecked == true;
                setting.EMID = NewSettingDialogView.AllUser.IsChecked == true ? null : SettingCollection.EMID;
                IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider();
                try
                {
                    SettingCollection.Add(setting);
                    provider.BeginTransaction(null);
                    setting.SaveAllSetting(provider, Form);
                    provider.Commit();
                }
                catch (Exception ex)
                {
                    if (provider.IsTransactionActive)
                        provider.Rollback();
                    SettingCollection.Remove(setting);
                    REnvironment.Current.ShowExceptionMessage(ex);
                    return;
                }
                finally
                {
                    REnvironment.Current.SaveProviderPool.ReleaseProvider(provider);
                }
                Model_Closing(sender, e);
            };
            NewSettingDialogView.Show();
        }

        void Model_Closing(object sender, EventArgs e)
        {
            NewSettingDialogView.Close();
            if (Closing != null)
                Closing(sender, new EventArgs()); 
        }
    }
}
