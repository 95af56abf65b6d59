/*
 * Code-behind for a content control whose constructor only loads the markup declared in its XAML.
 */
using System.Windows;
using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration.ReportExec
{
    /// <summary>
    /// Interaction logic for FinItemPrintView.xaml
    /// </summary>
    public partial class FinItemPrintView : RContentControl
    {
		public FinItemPrintView()
        {
            InitializeComponent();
        }
    }
}
