using System.Windows;
using QUARATOR.PresentationCore.RViewModelResources;
using QUARATOR.TypeManager.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.Applications.TypicalMenuCreatorNamespace
{
    /// <summary>
    /// View of a typical menu: its items with the buttons that add, edit, delete, move and save, and the
    /// element form (name, hot key, operation, report and conditions) shown while an element is added or edited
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
