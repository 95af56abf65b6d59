/*
 * Runs the letter-of-credit documents phase, passing this activity to its view model and creating
 * its view. Its only guard is that a work mode is supplied, and unlike the main letter-of-credit
 * activity it fills no default.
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
    public class LetterOfCreditDocsActivity : RBasePhaseActivity
    {
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkMode { get; set; }
        
        #region Constructors
        public LetterOfCreditDocsActivity(IScriptState scriptState)
            : base(scriptState)
        { }
        #endregion

        #region Methods
        protected override IViewModel OnGetViewModel()
        {
            return new LetterOfCreditDocsViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new LetterOfCreditDocsView();
        }
        protected override void OnStarting(IActivityParameters parameters)
        {
            // A missing wrapper, a wrapper holding null or an empty Value each add the error and
            // call Terminate before base.OnStarting.
            if (WorkMode == null || WorkMode.IsNull || !WorkMode.Value.HasValue)
            {
                ScriptState.AddError("TEXT", "Не задан режим работы.");
                Terminate();
            }
            base.OnStarting(parameters);
        }
        #endregion
    }
}
