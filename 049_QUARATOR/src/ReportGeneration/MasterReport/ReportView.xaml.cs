/*
 * Binds a XAML-defined WPF view to its RContentControl base; construction only loads the markup,
 * so the layout lives in XAML.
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
    /// Interaction logic for ReportView.xaml
    /// </summary>
    public partial class ReportView : QUARATOR.View.Core.RContentControl
    {
        public ReportView()
        {
            // Without this call the control would have no content, because the markup is parsed
            // and attached only here.
            InitializeComponent();
        }
    }
}
