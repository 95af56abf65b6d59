namespace QUARATOR.Client.DALDAVEL.Applications.Activities
{
    using QUARATOR.Activity.Core;
    using QUARATOR.Business.Client;
    using QUARATOR.Client.DALDAVEL.Applications.ViewModels;
    using QUARATOR.Client.DALDAVEL.Presentation;
    using QUARATOR.View.Core;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Modal window that lists the agreements and cards whose document type the client no longer
    /// holds (<see cref="CheckResultText"/>) and asks for the active document type to give them.
    /// The chosen <see cref="INaturalIdentDocType"/> is the activity's result object.
    /// </summary>
    public class ClientObjectsDocumentTypeChangeActivity : RBaseEditableVisualActivity
    {
        /// <summary>
        /// The client whose active documents are offered.
        /// </summary>
        public INatural Client { get; set; }

        /// <summary>
        /// The text of the check that found the objects.
        /// </summary>
        public string CheckResultText { get; set; }

        protected override IView OnGetView()
        {
            return new ClientObjectsDocumentTypeChangeView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new ClientObjectsDocumentTypeChangeViewModel(this);
        }
    }
}
