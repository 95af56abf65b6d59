using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Phase that chooses the issuing and the executing bank of a new letter of credit; the chosen banks'
    /// IDs are handed back to the operation through the same parameters as the letter of credit screen takes
    /// </summary>
    public class LetterOfCreditInitActivity : RBasePhaseActivity
    {
        [ActivityParameter(AlternativeName = "ИДБанкаЭмитента")]
        public NumberWrapper EmitBankID { get; set; }

        [ActivityParameter(AlternativeName = "ИДИсполняющегоБанка")]
        public NumberWrapper ExecBankID { get; set; }

        public LetterOfCreditInitActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        protected override IViewModel OnGetViewModel()
        {
            return new LetterOfCreditInitViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new LetterOfCreditInitView();
        }
    }
}
