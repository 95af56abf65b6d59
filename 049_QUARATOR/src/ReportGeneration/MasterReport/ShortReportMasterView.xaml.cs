/*
 * Code-behind for a WPF view based on RContentControl, built from its XAML when constructed.
 */
using System.Windows;
using QUARATOR.Core;
using QUARATOR.Data.DataExporter;
using QUARATOR.Persistence.PersistenceObject;
using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration.MasterReport
{
    /// <summary>
    /// ShortReportMasterView.xaml の相互作用ロジック
    /// </summary>
    public partial class ShortReportMasterView : QUARATOR.View.Core.RContentControl
    {
        public ShortReportMasterView()
        {
            // Loads the paired XAML and wires its named elements.
            InitializeComponent();
        }
    }
}
