using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.ReportGeneration;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr
{
    /// <summary>
    /// View of the matching of payment orders and registers: the sums of the chosen registers and orders and their difference,
    /// and the folder model's lists of registers and orders outside the folder and in it
    /// </summary>
    public partial class RMappingPlatPorAndReestrView : RContentControl
    {
        public RMappingPlatPorAndReestrView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A report's selected rows can't be bound: the registers and orders chosen in each of the
        /// folder model's lists are handed to it, whose add and remove buttons move them.
        /// </summary>
        private void Report_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RMappingPlatPorAndReestrModel0 model = DataContext as RMappingPlatPorAndReestrModel0;
            RDataGrid grid = e.OriginalSource as RDataGrid;
            if (model == null || grid == null)
                return;
            if (IsReportGrid(model.NotMappedReestrReportContext, grid))
                model.SelectedNotMappedReestrs = grid.SelectedItems;
            else if (IsReportGrid(model.NotMappedPlatPorReportContext, grid))
                model.SelectedNotMappedPlatPor = grid.SelectedItems;
            else if (IsReportGrid(model.MappedReestrReportContext, grid))
                model.SelectedMappedReestrs = grid.SelectedItems;
            else if (IsReportGrid(model.MappedPlatPorReportContext, grid))
                model.SelectedMappedPlatPor = grid.SelectedItems;
        }

        private static bool IsReportGrid(RReportContext context, RDataGrid grid)
        {
            return context != null && context.DataGrid == grid;
        }
    }
}
