/*
 * Sets up the edit phase for a communal payment template, pairing RCommunalPaymentTemplateEditView
 * with a view model built from this activity. Besides the work mode and template ID, it takes an
 * object ID and an object type, which this class only exposes. OnStarting requires a template ID
 * in every work mode except NewObject.
 */
#pragma warning disable 1591

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities {
    
    
    internal class RCommunalPaymentTemplateEditActivity : QUARATOR.Activity.Core.RBasePhaseActivity {
        
        public RCommunalPaymentTemplateEditActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState) : 
                base(scriptState) {
        }
        
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="РежимРаботы")]
        private QUARATOR.Core.NumberWrapper WorkModeID { get; set; }
        
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="ИДШаблона")]
        public QUARATOR.Core.NumberWrapper TemplateID { get; set; }
        
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="ИДОбъекта")]
        public QUARATOR.Core.NumberWrapper ObjectID { get; set; }
        
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="ТипОбъекта")]
        public QUARATOR.Core.NumberWrapper ObjectTypeID { get; set; }
        
        public RCommunalPaymentTemplateEditActivityWorkMode WorkMode {
            get {
                // An absent work mode becomes 0 inside the wrapper itself. The number is then cast
                // to RCommunalPaymentTemplateEditActivityWorkMode with no range check, so values
                // outside the enum pass through.
                if ((WorkModeID.IsNull == true)) {
                    WorkModeID.Value = ((decimal)(0));
                }
                return ((RCommunalPaymentTemplateEditActivityWorkMode)(WorkModeID.Value.Value));
            }
        }
        
        protected override QUARATOR.View.Core.IView OnGetView() {
            return new QUARATOR.Payment.DALDAVEL.Presentation.RCommunalPaymentTemplateEditView();
        }
        
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel() {
            return new QUARATOR.Payment.DALDAVEL.Applications.ViewModels.RCommunalPaymentTemplateEditViewModel(this);
        }
        
        /// <summary>
        /// Выполняется до отображения представления
        /// </summary>
        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters activityParameters) {
            // Reporting the missing template ID does not end the method, because base.OnStarting
            // still runs after Terminate.
            if (((WorkMode != RCommunalPaymentTemplateEditActivityWorkMode.NewObject) 
                        && (TemplateID.IsNull == true))) {
                ScriptState.AddError("TEXT", "Не задан параметр \'ИДШаблона\'");
                base.Terminate();
            }
            base.OnStarting(activityParameters); 
        }
    }
}
#pragma warning restore 1591
