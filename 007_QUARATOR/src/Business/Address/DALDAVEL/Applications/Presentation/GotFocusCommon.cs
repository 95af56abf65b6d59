using System.Windows;
using System.Windows.Controls;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Presentation
{
    /// <summary>
    /// Focus handling shared by the editable grids of the address views
    /// </summary>
    public static class GotFocusCommon
    {
        /// <summary>
        /// A grid cell that gets the focus goes into edit mode at once, unless the grid is read-only
        /// </summary>
        public static void DataGridCell_GotFocus(object sender, RoutedEventArgs e, bool isReadOnly)
        {
            DataGridCell cell = sender as DataGridCell;
            if (isReadOnly || cell == null || cell.IsEditing || cell.IsReadOnly)
                return;
            DataGrid grid = ItemsControl.ItemsControlFromItemContainer(DataGridRow.GetRowContainingElement(cell)) as DataGrid;
            if (grid != null)
                grid.BeginEdit(e);
        }
    }
}
