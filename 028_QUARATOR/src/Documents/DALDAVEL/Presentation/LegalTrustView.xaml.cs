using System.Windows.Controls;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.View.Core;

namespace QUARATOR.Documents.DALDAVEL.Presentation
{
    /// <summary>
    /// View of the trust over the servicing of an account: the owner, the agreements and the trustees
    /// </summary>
    public partial class LegalTrustView : RContentControl
    {
        public LegalTrustView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A grid's selected rows can't be bound: the agreements chosen are handed to the model as they
        /// are selected.
        /// </summary>
        private void AgreementList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LegalTrustViewModel model = DataContext as LegalTrustViewModel;
            if (model != null)
                model.SelectedOnViewAgreements = AgreementList.SelectedItems;
        }
    }
}
