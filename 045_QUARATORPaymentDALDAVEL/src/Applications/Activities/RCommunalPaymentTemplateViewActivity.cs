/*
 * Displays an existing payment template through the communal template edit view. It implements
 * IShowPaymentTemplateActivity, whose Template property accepts any ITypicalLegalPaymentTemplate.
 */
#pragma warning disable 1591

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities {
    
    
    public class RCommunalPaymentTemplateViewActivity : QUARATOR.Activity.Core.RBaseEditableVisualActivity, QUARATOR.Business.PaymentTemplate.IShowPaymentTemplateActivity {
        
        protected override QUARATOR.View.Core.IView OnGetView() {
            return new QUARATOR.Payment.DALDAVEL.Presentation.RCommunalPaymentTemplateEditView();
        }
        
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel() {
            // The as cast hands null to the view model when Template is not an
            // RTypicalLegalPaymentTemplate.
            return new QUARATOR.Payment.DALDAVEL.Applications.ViewModels.RCommunalPaymentTemplateEditViewModel(this, this.Template as QUARATOR.Business.Payment.RTypicalLegalPaymentTemplate);
        }
        
        public QUARATOR.Business.PaymentTemplate.ITypicalLegalPaymentTemplate Template { get; set; }
    }
}
#pragma warning restore 1591
