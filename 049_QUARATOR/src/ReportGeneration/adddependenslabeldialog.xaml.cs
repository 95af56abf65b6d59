/*
 * Code-behind for a WPF window whose constructor only builds its XAML-defined contents through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.ReportGeneration
{
    public partial class AddDependensLabelDialog : Window
    {
        public AddDependensLabelDialog()
        {
            InitializeComponent();
        }
    }
}
