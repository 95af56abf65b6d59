using System.Windows;
using QUARATOR.PresentationCore.RViewModelResources;
using QUARATOR.TypeManager.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.Applications.TypicalMenuCreatorNamespace
{
    /// <summary>
    /// View of a typical menu: its items, the selected item's name, and the buttons that add, delete, move and save
    /// </summary>
    public partial class TypicalMenuCreator : RContentControl
    {
        public TypicalMenuCreator()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A tree's selected item can't be bound: the item chosen is handed to the model as it is selected.
        /// </summary>
        private void MenuTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TypicalMenuCreatorViewModel model = DataContext as TypicalMenuCreatorViewModel;
            if (model != null)
                model.CurrentMenuItem = e.NewValue as RActionedMenuItem;
        }
    }
}
