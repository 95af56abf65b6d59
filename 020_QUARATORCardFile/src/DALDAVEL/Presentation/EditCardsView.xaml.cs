using System.Collections;
using System.Windows.Controls;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the editing of cards: the card documents, their validity dates, range, group, design,
    /// distribution department and embossing name, the group mode and the online parameters; hands
    /// the grid's selection to the model for the group mode
    /// </summary>
    public partial class EditCardsView : RContentControl
    {
        public EditCardsView()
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
