using System.Windows.Controls;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the notarial testament: the owner, the bequeathed agreements, the heirs and the agreements paid off
    /// </summary>
    public partial class NotarialTestamentView : RContentControl
    {
        public NotarialTestamentView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: the agreements chosen are handed to the model as they
        /// are selected.
        /// </summary>
        private void AgreementList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NotarialTestamentViewModel model = DataContext as NotarialTestamentViewModel;
            if (model != null)
                model.SelectedOnViewAgreements = AgreementList.SelectedItems;
        }
    }
}
