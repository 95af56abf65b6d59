using System.Windows.Controls;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr.MappingPlatPorAndReestrM1
{
    /// <summary>
    /// View of the M1 matching of payment orders and registers: the registers and orders outside a folder, the folders in
    /// work and ready, the chosen folder's registers and orders, and the sums of those chosen
    /// </summary>
    public partial class MMappingPlatPorAndReestrView : RContentControl
    {
        public MMappingPlatPorAndReestrView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: the folder's registers or orders chosen, as the grid's name
        /// tells, are handed to the model, whose «Исключить из папки» takes them out.
        /// </summary>
        private void ClipContent_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RMappingPlatPorAndReestrModel model = DataContext as RMappingPlatPorAndReestrModel;
            DataGrid grid = (DataGrid)e.OriginalSource;
            if (model != null && grid.Name == "ClipReestrs")
                model.SelectedMappedReestrs = grid.SelectedItems;
            else if (model != null)
                model.SelectedMappedPlatPor = grid.SelectedItems;
        }
    }
}
