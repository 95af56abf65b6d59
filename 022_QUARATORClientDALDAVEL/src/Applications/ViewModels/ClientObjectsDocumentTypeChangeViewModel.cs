using System.Collections.Generic;
using System.Linq;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Client.DALDAVEL.Applications.Activities;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// View model of <see cref="ClientObjectsDocumentTypeChangeActivity"/>: Ok ends the activity
    /// with the chosen document type as its result object; closing leaves the Cancel result.
    /// </summary>
    public class ClientObjectsDocumentTypeChangeViewModel : RBaseEditablePhaseViewModel
    {
        private INaturalIdentDocType m_SelectedDocumentType;

        public ClientObjectsDocumentTypeChangeViewModel(IActivity activity)
            : base(activity)
        {
            Title = "Выбор типа документа для договоров и карт клиента";
            DocumentTypes = PhaseActivity.Client == null
                ? new List<INaturalIdentDocType>()
                : PhaseActivity.Client.ActiveIdentDocs.Select(doc => doc.Type).Where(type => type != null).Distinct().ToList();
        }

        private ClientObjectsDocumentTypeChangeActivity PhaseActivity
        {
            get { return Activity as ClientObjectsDocumentTypeChangeActivity; }
        }

        /// <summary>
        /// The text of the check that found the objects.
        /// </summary>
        public string CheckResultText
        {
            get { return PhaseActivity.CheckResultText; }
        }

        /// <summary>
        /// Types of the client's active documents.
        /// </summary>
        public IList<INaturalIdentDocType> DocumentTypes { get; private set; }

        /// <summary>
        /// The chosen type.
        /// </summary>
        public INaturalIdentDocType SelectedDocumentType
        {
            get { return m_SelectedDocumentType; }
            set
            {
                m_SelectedDocumentType = value;
                RaisePropertyChanged(() => SelectedDocumentType);
            }
        }

        /// <summary>
        /// Nothing happens until a type is chosen.
        /// </summary>
        protected override void OnOkCommand()
        {
            if (SelectedDocumentType == null)
            {
                return;
            }
            SetResult(new RActivityResult(ActivityResultStatus.Ok, SelectedDocumentType));
            base.OnOkCommand();
        }
    }
}
