/*
 * Code-behind for a WPF view whose constructor only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration.MasterReport
{
    /// <summary>
    /// MasterReportView.xaml の相互作用ロジック
    /// </summary>
    public partial class MasterReportView : RContentControl
    {
        public MasterReportView()
        {
            // Builds the XAML content, so named elements from the markup exist only after this
            // call.
            this.InitializeComponent();
        }
    }
}
