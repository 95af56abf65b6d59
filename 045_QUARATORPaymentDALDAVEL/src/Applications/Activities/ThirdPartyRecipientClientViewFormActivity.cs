/*
 * Shows the third-party recipient form for a person. Every setting the caller puts on the
 * activity, such as the client, the selected identity document, the trust and the business status,
 * plus flags for read-only state, document selection and the popup close button, is passed
 * positionally to ThirdPartyRecipientClientViewFormViewModel.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;


namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    public class ThirdPartyRecipientClientViewFormActivity : RBaseEditableVisualActivity
    {
        protected override IView OnGetView()
        {
            return new ThirdPartyRecipientClientViewFormView();
        }

        protected override IViewModel OnGetViewModel()
        {
            // The arguments follow the view model constructor's parameter order. The bool values
            // are positional, so swapping two of them would still compile.
            return new ThirdPartyRecipientClientViewFormViewModel(this, Title, Client, IsReadOnly, ClientIsEnabled, ClientSelectedDocument, DisableClientDocumentSelection, HidePopupCloseButton, Trust, BusinessStatus);
        }

        public string Title {get;set;}
        
        public RHistoricalClient Client { get; set; }

        public bool IsReadOnly { get; set; }

        public bool ClientIsEnabled { get; set; }

        public RHistoricalClientIdentDoc ClientSelectedDocument { get; set; }

        public bool DisableClientDocumentSelection { get; set; }

        public bool HidePopupCloseButton { get; set; }

        public ThirdPartyClientTrust Trust { get; set; }

        public ThirdPartyClientBusinessStatus BusinessStatus { get; set; }

       
    }
}
