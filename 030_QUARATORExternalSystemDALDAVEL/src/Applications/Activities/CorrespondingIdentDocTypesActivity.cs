namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.ExternalSystem;
    using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;
    using QUARATOR.ExternalSystem.DALDAVEL.Presentation;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Modal editor of the bank's identity document types that correspond to one document type
    /// of an external system. The changes stay on the document type; the calling screen saves
    /// its reference list.
    /// </summary>
    public class CorrespondingIdentDocTypesActivity : RBaseEditableVisualActivity
    {
        /// <summary>
        /// Read-only mode: the correspondences are shown, not changed.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The reference book the document type belongs to.
        /// </summary>
        public IExternalIdentDocTypeReference ExternalIdentDocTypeReference { get; set; }

        /// <summary>
        /// The external document type being edited.
        /// </summary>
        public IExternalClientIdentDocType SelectedExternalClientIdentDocType { get; set; }

        protected override IView OnGetView()
        {
            return new CorrespondingIdentDocTypesView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new CorrespondingIdentDocTypesViewModel(this);
        }
    }
}
