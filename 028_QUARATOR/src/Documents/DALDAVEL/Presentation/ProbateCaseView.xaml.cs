using System.Windows.Controls;
using QUARATOR.Controls.Xaml;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// Логика взаимодействия для ProbateCaseView.xaml
    /// </summary>
    public partial class ProbateCaseView : RContentControl
    {
        /// <summary>
        /// InitializeComponent creates the named fields such as txtDOCD and LegacyAgreementList, so
        /// it must run first.
        /// </summary>
        public ProbateCaseView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: the agreements chosen are handed to the model as
        /// they are selected.
        /// </summary>
        private void LegacyAgreementList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ProbateCaseViewModel model = DataContext as ProbateCaseViewModel;
            if (model != null)
                model.SelectedOnViewAgreements = LegacyAgreementList.SelectedItems;
        }
    }
}
