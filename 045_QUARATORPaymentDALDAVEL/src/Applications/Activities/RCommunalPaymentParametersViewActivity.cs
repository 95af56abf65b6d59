/*
 * Shows a communal payment parameter in the same edit view. The view model is built from this
 * activity and from the Parameter object that the caller sets on it, not from an ID parameter.
 */
#pragma warning disable 1591

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities {
    
    
    public class RCommunalPaymentParametersViewActivity : QUARATOR.Activity.Core.RBaseEditableVisualActivity {
        
        protected override QUARATOR.View.Core.IView OnGetView() {
            return new QUARATOR.Payment.DALDAVEL.Presentation.RCommunalPaymentParametersEditView();
        }
        
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel() {
            return new QUARATOR.Payment.DALDAVEL.Applications.ViewModels.RCommunalPaymentParametersEditViewModel(this, this.Parameter);
        }
        
        public QUARATOR.Business.Payment.RTypicalLegalPaymentParameter Parameter { get; set; }
    }
}
#pragma warning restore 1591
