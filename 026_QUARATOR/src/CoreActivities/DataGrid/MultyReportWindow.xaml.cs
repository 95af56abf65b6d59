/*
 * Code-behind for a WPF content view whose layout is defined in its paired XAML markup; creating
 * the view builds that content.
 */
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using System.Windows.Threading;
using QUARATOR.Core;
using QUARATOR.Core.Prototypes;
using QUARATOR.Core.ResourceControl;
using QUARATOR.Core.Windows;
using QUARATOR.Paths;
using QUARATOR.TypeManager;
using QUARATOR.UIProviders.SAPBOEUIProvider;
using QUARATOR.UIProviders.SAPBOEUIProvider.CrystalDecisions.ReportAppServer;
using QUARATOR.Utils;
using QUARATOR.View.Core.CommandParam;
using QUARATOR.View.Wpf;
using QUARATOR.View.Wpf.Controls;
using QUARATOR.View.Wpf.xaml;

namespace QUARATOR.CoreActivities.DataGrid
{
    /// <summary>
    /// Interaction logic for MultyReportWindow.xaml
    /// </summary>
    public partial class MultyReportView : QUARATOR.View.Core.RContentControl
    {
        /// <summary>
        /// A public parameterless constructor lets XAML markup create this view.
        /// </summary>
        public MultyReportView()
        {
            // The generated InitializeComponent loads the XAML; without this call the view stays
            // empty and its named elements stay null.
            InitializeComponent();
        }
    }
}
