/*
 * Loads the view's XAML and, when a data grid row loses keyboard focus, moves focus to textBox3.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using QUARATOR.View.Core;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Views
{
    public partial class RExportUFEBMView : RContentControl
    {
        
        public RExportUFEBMView()
        {
            this.InitializeComponent();
        }
        
        private void DataGridRow_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Sender and event data go unused, so focus lands on textBox3 whichever element raised
            // the event, and the return value of Focus is not checked.
            this.textBox3.Focus();
        }
    }
}
