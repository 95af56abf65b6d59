/*
 * Code-behind for the PrintAgreeAccountVypiska content control; its constructor only loads the
 * component's XAML and defines nothing else.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration.ReportExec
{
    /// <summary>
    /// Interaction logic for PrintAgreeAccountVypiska.xaml
    /// </summary>
    public partial class PrintAgreeAccountVypiska : RContentControl
    {
		public PrintAgreeAccountVypiska()
        {
            InitializeComponent();
        }
    }
}
