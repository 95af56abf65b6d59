using System.Windows;
using QUARATOR.TypeManager.Common;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the named list of choice form: the list's and the branch's names, the branch
    /// condition, the list's parameters, the tree with its edit buttons, the selected branch's
    /// analytical sign, values and results, the test, and the test, save, delete and exit buttons
    /// </summary>
    public partial class RNamedListOfChoiceView : RContentControl
    {
        public RNamedListOfChoiceView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A tree's selected item can't be bound: the branch chosen is handed to the model as it is selected.
        /// </summary>
        private void ListTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            RNamedListOfChoiceViewModel model = DataContext as RNamedListOfChoiceViewModel;
            if (model != null)
                model.CurrentNamedListItem = e.NewValue as RNamedListActionedMenuItem;
        }
    }
}
