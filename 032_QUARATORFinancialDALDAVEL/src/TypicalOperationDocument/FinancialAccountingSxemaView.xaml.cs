/*
 * Code-behind that initializes the XAML view and, whenever selected cells change in a DataGrid
 * wired to the handler, scrolls that grid so the selected item is visible.
 */
#region

using System.Windows.Controls;
using QUARATOR.View.Core;

#endregion

namespace QUARATOR.Financial.DALDAVEL.TypicalOperationDocument
{
    public partial class FinancialAccountingSxemaView : RContentControl
    {
        public FinancialAccountingSxemaView()
        {
            InitializeComponent();
        }

        private void DataGrid_OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            if (dataGrid != null)
            {
                // Skipped when the selection is cleared.
                if (dataGrid.SelectedItem != null)
                {
                    dataGrid.ScrollIntoView(dataGrid.SelectedItem);
                }
            }
        }
    }
}
