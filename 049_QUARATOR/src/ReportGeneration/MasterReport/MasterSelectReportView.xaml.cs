/*
 * Supplies the code-behind for a WPF view derived from RContentControl, whose visual layout is
 * defined in the paired XAML markup and loaded by the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Core;
using QUARATOR.Core.DataConverter;
using QUARATOR.Data.DataExporter;
using QUARATOR.Persistence.BusinessEntity;
using QUARATOR.Persistence.DynamicSql;
using QUARATOR.Persistence.PersistenceObject;

namespace QUARATOR.ReportGeneration.MasterReport
{
    /// <summary>
    /// Interaction logic for MasterSelectReportView.xaml
    /// </summary>
    public partial class MasterSelectReportView : QUARATOR.View.Core.RContentControl
    {
        public MasterSelectReportView()
        {
            // The XAML-generated InitializeComponent creates the elements and named fields from
            // markup, so it must run before anything reads them.
            InitializeComponent();
        }
    }
}
