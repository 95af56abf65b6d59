using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using QUARATOR.Core;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.TypeManager.DALDAVEL.Applications.Views
{
    /// <summary>
    /// View of the standard configuration parameters: the dictionaries to choose from, the values of each one chosen,
    /// and the clear and close buttons
    /// </summary>
    public partial class StandartConfigParametersView : RContentControl
    {
        public StandartConfigParametersView()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) =>
            {
                // «Очистить» empties the model's chosen dictionaries, and the list lets go of its choice too.
                StandartConfigParametersViewModel model = DataContext as StandartConfigParametersViewModel;
                if (model != null)
                    model.SelectedDictionaryId.CollectionChanged += (list, change) => DictionaryList.UnselectAll();
            };
        }

        /// <summary>
        /// A list's selected items can't be bound: the dictionaries chosen are handed to the model as they are selected.
        /// </summary>
        private void DictionaryList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StandartConfigParametersViewModel model = DataContext as StandartConfigParametersViewModel;
            if (model != null)
                model.SelectedDictionaryId = new ObservableCollection<RSystemBusinessObjectsConstantDictionaryItem>(
                    DictionaryList.SelectedItems.Cast<RSystemBusinessObjectsConstantDictionaryItem>());
        }
    }
}
