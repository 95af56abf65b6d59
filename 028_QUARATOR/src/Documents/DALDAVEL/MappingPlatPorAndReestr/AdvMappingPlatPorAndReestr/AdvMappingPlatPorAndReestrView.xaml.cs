using System.Windows.Controls;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr.AdvMappingPlatPorAndReestr
{
    public partial class AdvMappingPlatPorAndReestrView : QUARATOR.View.Core.RContentControl
    {
        public AdvMappingPlatPorAndReestrView()
        {
            // Named elements such as AddDoc stay null until this builds the XAML tree.
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: the folder's registers and documents chosen to
        /// be taken out of it are handed to the model as they are selected.
        /// </summary>
        private void MappedReestrs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AdvMappingPlatPorAndReestrModel model = DataContext as AdvMappingPlatPorAndReestrModel;
            if (model != null)
                model.SelectedMappedReestrs = ((DataGrid)e.OriginalSource).SelectedItems;
        }

        private void MappedPlatPor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AdvMappingPlatPorAndReestrModel model = DataContext as AdvMappingPlatPorAndReestrModel;
            if (model != null)
                model.SelectedMappedPlatPor = ((DataGrid)e.OriginalSource).SelectedItems;
        }
    }
}
