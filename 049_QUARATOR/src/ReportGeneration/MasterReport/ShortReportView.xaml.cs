/*
 * WPF view derived from RContentControl whose constructor loads the layout from XAML markup.
 */
using System.Windows;
using QUARATOR.Core;
using QUARATOR.Data.DataExporter;
using QUARATOR.Persistence.PersistenceObject;
using QUARATOR.View.Core;

namespace QUARATOR.ReportGeneration.MasterReport
{
    /// <summary>
    /// ShortReportView.xaml の相互作用ロジック
    /// </summary>
    public partial class ShortReportView : QUARATOR.View.Core.RContentControl
    {
        public ShortReportView()
        {
            // Named elements from the markup are usable only after this call returns.
            InitializeComponent();
        }
    }
}
