/*
 * Holds the state of a form that shows a historical client. The constructor stores each value the
 * opening activity hands in. Of the properties declared here, only the selected identity document
 * can be changed afterwards, because its setter alone is public.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Client.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Model of the form that shows a historical client with the identity document chosen for it,
    /// as the activity that opens the form hands them in.
    /// </summary>
    public class HistoricalClientViewFormViewModel : RBaseEditableViewModel
    {
        /// <summary>
        /// No argument is checked, so a null client or document is stored as given.
        /// </summary>
        public HistoricalClientViewFormViewModel(IActivity activity, string title, RHistoricalClient client, bool isReadOnly,
                                                 bool clientIsEnabled, RHistoricalClientIdentDoc clientSelectedDocument,
                                                 bool disableClientDocumentSelection, bool hidePopupCloseButton)
            : base(activity)
        {
            Title = title;
            Client = client;
            IsReadOnly = isReadOnly;
            ClientIsEnabled = clientIsEnabled;
            ClientSelectedDocument = clientSelectedDocument;
            DisableClientDocumentSelection = disableClientDocumentSelection;
            HidePopupCloseButton = hidePopupCloseButton;
        }

        public RHistoricalClient Client { get; private set; }

        public bool IsReadOnly { get; private set; }

        public bool ClientIsEnabled { get; private set; }

        /// <summary>
        /// The public setter lets the chosen document be replaced after construction; the
        /// constructor argument is only the initial choice.
        /// </summary>
        public RHistoricalClientIdentDoc ClientSelectedDocument { get; set; }

        public bool DisableClientDocumentSelection { get; private set; }

        public bool HidePopupCloseButton { get; private set; }
    }
}
