/*
 * Code-behind for the new-setting dialog window; it only loads the XAML-defined layout in its
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Common;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Логика взаимодействия для NewSettingDialog.xaml
    /// </summary>
    public partial class NewSettingDialog : Window
    {
        public NewSettingDialog()
        {
            InitializeComponent();
        }
    }
}
