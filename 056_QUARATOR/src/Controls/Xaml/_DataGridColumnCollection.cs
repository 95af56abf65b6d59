/*
 * An observable list of DataGrid columns that adds nothing to ObservableCollection.
 */
using System.Windows.Controls;
using System.Collections.ObjectModel;

namespace QUARATOR.Controls.Xaml
{
    public class _DataGridColumnCollection:
        ObservableCollection<DataGridColumn>
    {

    }
}
