using System.Collections;
using System.Windows.Controls;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the blocking of cards on request: the card documents of the operation and the group mode;
    /// hands the grid's selection to the model for the group mode of the selected cards
    /// </summary>
    public partial class CardsBlockRequestView : RContentControl
    {
        public CardsBlockRequestView()
        {
            InitializeComponent();
        }

        private void Documents_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            BaseCardGroupOperationViewModel model = DataContext as BaseCardGroupOperationViewModel;
            if (model != null)
                model.SelectedDocuments = new ArrayList(((DataGrid)sender).SelectedItems);
        }
    }
}
