/*
 * Sets up the edit phase for a communal payment parameter. It pairs
 * RCommunalPaymentParametersEditView with a view model built from this activity. Before the view
 * is shown, OnStarting requires a parameter ID in every work mode except Create.
 */
#pragma warning disable 1591

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities {
    
    
    internal class RCommunalPaymentParametersEditActivity : QUARATOR.Activity.Core.RBasePhaseActivity {
        
        public RCommunalPaymentParametersEditActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState) : 
                base(scriptState) {
        }
        
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="РежимРаботы")]
        private QUARATOR.Core.NumberWrapper WorkModeID { get; set; }
        
        [QUARATOR.Activity.Core.ActivityParameter(AlternativeName="ИДПараметра")]
        public QUARATOR.Core.NumberWrapper ParameterID { get; set; }
        
        public QUARATOR.ViewModel.Core.ViewModelEditMode WorkMode {
            get {
                // A missing work mode is written back into the wrapper as 0, so later reads see
                // the same value. The wrapper itself must already be assigned, or this line
                // throws.
                if ((WorkModeID.IsNull == true)) {
                    WorkModeID.Value = ((decimal)(0));
                }
                // Value is a nullable decimal, and its number is cast to ViewModelEditMode with no
                // range check.
                return ((QUARATOR.ViewModel.Core.ViewModelEditMode)(WorkModeID.Value.Value));
            }
        }
        
        protected override QUARATOR.View.Core.IView OnGetView() {
            return new QUARATOR.Payment.DALDAVEL.Presentation.RCommunalPaymentParametersEditView();
        }
        
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel() {
            return new QUARATOR.Payment.DALDAVEL.Applications.ViewModels.RCommunalPaymentParametersEditViewModel(this);
        }
        
        /// <summary>
        /// Выполняется до отображения представления 
        /// </summary>
        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters activityParameters) {
            // Terminate is not followed by a return, so base.OnStarting is still called after the
            // error is added.
            if (((WorkMode != QUARATOR.ViewModel.Core.ViewModelEditMode.Create) 
                        && (ParameterID.IsNull == true))) {
                ScriptState.AddError("TEXT", "Не задан параметр \'ИДПараметра\'");
                base.Terminate();
            }
            base.OnStarting(activityParameters);
        }
    }
}
#pragma warning restore 1591
