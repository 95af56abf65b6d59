using System.Linq;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.Financial.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the choice of elements of a named list: the available and the chosen values.
    /// </summary>
    public partial class RSelectListOfChoiceElementView
    {
        public RSelectListOfChoiceElementView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the values the model chose itself (the default found by the tree) as chosen in the list.
        /// </summary>
        private void OnValuesLoaded(object sender, RoutedEventArgs e)
        {
            RSelectListOfChoiceElementViewModel model = DataContext as RSelectListOfChoiceElementViewModel;
            if (model == null || model.SelectedValues.Count == 0)
                return;
            if (listValues.SelectionMode == SelectionMode.Single)
                listValues.SelectedItem = model.SelectedValues[0];
            else
                foreach (RNamedListOfChoiceResultAvailableValue value in model.SelectedValues.ToList())
                    listValues.SelectedItems.Add(value);
        }

        /// <summary>
        /// Hands the values chosen in the list to the model, whose OK needs at least one.
        /// </summary>
        private void OnValuesSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            RSelectListOfChoiceElementViewModel model = DataContext as RSelectListOfChoiceElementViewModel;
            if (model == null)
                return;
            model.SelectedValues.Clear();
            foreach (RNamedListOfChoiceResultAvailableValue value in listValues.SelectedItems)
                model.SelectedValues.Add(value);
        }
    }
}
