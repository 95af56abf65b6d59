/*
 * Shows the third-party recipient form for a legal entity. It passes Title, Legal and IsReadOnly,
 * set by the caller, to ThirdPartyRecipientLegalViewFormViewModel when the view model is created.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Legal;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;


namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    public class ThirdPartyRecipientLegalViewFormActivity : RBaseEditableVisualActivity
    {
                protected override IView OnGetView()
        {
            return new ThirdPartyRecipientLegalViewFormView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new ThirdPartyRecipientLegalViewFormViewModel(this, Title, Legal, IsReadOnly);
        }

        public string Title {get;set;}
        
        public RHistoricalLegal Legal { get; set; }

        public bool IsReadOnly { get; set; }
    }
}
