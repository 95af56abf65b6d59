using System.Windows;
using QUARATOR.Common;
using QUARATOR.Legal.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.Legal.Presentation
{
    /// <summary>
    /// View of the activity-classifier choice: the search row, the classifier tree, the chosen codes
    /// with their main flags, and the OK and close buttons
    /// </summary>
    public partial class SWLoadDataOKVDView : RContentControl
    {
        public SWLoadDataOKVDView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The tree's selection is read-only for bindings, so it is handed to the view model here.
        /// </summary>
        private void TreeOKVD_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var viewModel = DataContext as SWLoadDataOKVDViewModel;
            if (viewModel != null)
            {
                viewModel.CurrentMenuItem = e.NewValue as RHierarchicalStructureItem;
            }
        }
    }
}
