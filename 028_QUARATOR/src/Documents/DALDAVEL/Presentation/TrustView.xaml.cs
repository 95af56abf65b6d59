using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;
namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для TrustView.xaml
    /// </summary>
    public partial class TrustView : RContentControl
    {
        public TrustView()
        {
            // InitializeComponent creates the agreement and third-party grids, so it must run
            // first.
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: the agreements chosen, whose restriction the
        /// screen edits, are handed to the model as they are selected.
        /// </summary>
        private void AgreementList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TrustViewModel model = DataContext as TrustViewModel;
            if (model != null)
            {
                model.SelectedOnViewAgreements = AgreementList.SelectedItems;
                if (model.GetTrustRestrictionCommand.CanExecute(null))
                    model.GetTrustRestrictionCommand.Execute(null);
            }
        }
    }
}
