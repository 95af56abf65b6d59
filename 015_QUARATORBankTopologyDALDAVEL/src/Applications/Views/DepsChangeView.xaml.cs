using System.Windows;
using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
using QUARATOR.Business.BankTopology;
using QUARATOR.View.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.Views
{
    /// <summary>
    /// Department tree of the department change step; the selected node is handed to the view
    /// model as its selected department.
    /// </summary>
    public partial class DepsChangeView : RContentControl
    {
        public DepsChangeView()
        {
            InitializeComponent();
        }

        private void DepsTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            DepsChangeViewModel viewModel = DataContext as DepsChangeViewModel;
            if (viewModel != null)
            {
                viewModel.SelectedDepartment = e.NewValue as RDepartment;
            }
        }
    }
}
