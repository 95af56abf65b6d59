/*
 * Runs a phase that moves a letter of credit to a new state, with an optional close reason.
 * OnStarting requires a new state value. Once the phase has fully started, state 1 runs the view
 * model's OK command at once if it can execute, instead of waiting for the view.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    public class LetterOfCreditChangeStateActivity : RBasePhaseActivity
    {
        [ActivityParameter(AlternativeName = "НовоеСостояние")]
        public NumberWrapper NewStateID { get; set; }
        [ActivityParameter(AlternativeName = "ПричинаЗакрытия")]
        public NumberWrapper ReasonCloseID { get; set; }
        
        #region Constructors
        public LetterOfCreditChangeStateActivity(IScriptState scriptState)
            : base(scriptState)
        { }
        #endregion

        #region Methods
        protected override IViewModel OnGetViewModel()
        {
            return new LetterOfCreditChangeStateViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new LetterOfCreditChangeStateView();
        }
        protected override void OnStarting(IActivityParameters parameters)
        {
            // Covers a missing wrapper, a wrapper holding null and an empty Value. Each adds the
            // error and calls Terminate before base.OnStarting.
            if (NewStateID == null || NewStateID.IsNull || !NewStateID.Value.HasValue)
            {
                ScriptState.AddError("TEXT", "Не задано новое состояние аккредитива.");
                Terminate();
            }
            base.OnStarting(parameters);
        }
        protected override void OnFinallyStarted()
        {
            // The base method is called first, and only then is ViewModel read. The as-cast gives
            // null for any other view-model type, which skips the automatic run.
            base.OnFinallyStarted();
            LetterOfCreditChangeStateViewModel model = ViewModel as LetterOfCreditChangeStateViewModel;
            // Only state 1 is applied automatically; every other state leaves the OK command to
            // the view.
            if (NewStateID.Value == 1 && model != null && model.OkCommand.CanExecute(null))
            {
                model.OkCommand.Execute(null);
            }
        }
        #endregion
    }
}
