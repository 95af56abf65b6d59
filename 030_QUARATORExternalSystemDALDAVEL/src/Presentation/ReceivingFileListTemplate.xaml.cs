using System.Collections;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    /// <summary>
    /// The list of the files found for receiving, converting or sending (ReceivingFileListTemplate.xaml).
    /// </summary>
    public partial class ReceivingFileListTemplate : ResourceDictionary
    {
        public ReceivingFileListTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: the rows chosen are handed to the model as the grid
        /// is shown and as they are selected, for marking and unmarking the selected files.
        /// </summary>
        private void FileGrid_SelectionChanged(object sender, RoutedEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            ReceivingFileFileViewModel model = grid.DataContext as ReceivingFileFileViewModel;
            if (model != null)
                model.SelectedFiles = new ArrayList(grid.SelectedItems);
        }
    }
}
