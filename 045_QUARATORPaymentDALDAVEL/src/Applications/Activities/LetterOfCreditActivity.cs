/*
 * Runs the letter-of-credit phase. It declares the script parameters the phase exchanges, builds
 * the view model and view, and checks the operation's documents and work mode before the base
 * start runs. OnStarting first fills defaults for the mode and the edit flag. It then checks the
 * number of documents against the mode, and in mode 1 it requires both bank IDs. Each failed check
 * adds an error to the script state and calls Terminate, and the method still goes on to
 * base.OnStarting.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    public class LetterOfCreditActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Each AlternativeName is the parameter name used for binding. Mode 1 is the only mode
        /// this class treats differently: it allows an operation with no document and requires both
        /// the issuing and executing banks.
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        public NumberWrapper WorkMode { get; set; }

        [ActivityParameter(AlternativeName = "ИДБанкаЭмитента")]
        public NumberWrapper EmitBankID { get; set; }

        [ActivityParameter(AlternativeName = "ИДИсполняющегоБанка")]
        public NumberWrapper ExecBankID { get; set; }

        [ActivityParameter(AlternativeName = "ПравитьНомер")]
        public BoolWrapper IsEditNumber { get; set; }

        [ActivityParameter(AlternativeName = "Тип плательщика")]
        public NumberWrapper PayerType { get; set; }

        [ActivityParameter(AlternativeName = "Тип получателя")]
        public NumberWrapper RecipType { get; set; }

        [ActivityParameter(AlternativeName = "КатегорияКачества")]
        public NumberWrapper QualityCategoryDefault { get; set; }

        [ActivityParameter(AlternativeName = "СтавкаРезервирования")]
        public NumberWrapper ReservationRateDefault { get; set; }

        [ActivityParameter(AlternativeName = "РезультатРаботы")]
        public NumberWrapper Result { get; set; }

        [ActivityParameter(AlternativeName = "ПоказатьБанки")]
        public BoolWrapper IsVisibleBanks { get; set; }

        [ActivityParameter(AlternativeName = "ИДПлательщика")]
        public NumberWrapper PayerID { get; set; }

        [ActivityParameter(AlternativeName = "ИДДоговораПлательщика")]
        public NumberWrapper PayerAgreeID { get; set; }

        [ActivityParameter(AlternativeName = "ИДСчетаПлательщика")]
        public NumberWrapper PayerAccountID { get; set; }

        [ActivityParameter(AlternativeName = "ИДПолучателя")]
        public NumberWrapper RecipID { get; set; }

        [ActivityParameter(AlternativeName = "ИДДоговораПолучателя")]
        public NumberWrapper RecipAgreeID { get; set; }

        [ActivityParameter(AlternativeName = "ИДСчетаПолучателя")]
        public NumberWrapper RecipAccountID { get; set; }

        #region Constructors

        public LetterOfCreditActivity(IScriptState scriptState)
            : base(scriptState)
        { }

        #endregion

        #region Methods

        /// <summary>
        /// The view model receives this activity, so it can read and write the parameter properties
        /// above.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new LetterOfCreditViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new LetterOfCreditView();
        }
        /// <summary>
        /// Sets defaults only where a parameter holds no value, so values the caller supplied are
        /// kept. It expects the WorkMode and IsEditNumber wrappers themselves to be present
        /// objects.
        /// </summary>
        private void _initParam()
        {
            if (WorkMode.IsNull)
                WorkMode.Value = 0;
            if (IsEditNumber.IsNull)
                IsEditNumber.Value = false;
        }
        protected override void OnStarting(IActivityParameters activityParameters)
        {
            // This must run before the checks below, because they read WorkMode.Value.
            _initParam();
            // An operation with no document is accepted only in mode 1. For example, mode 0 with
            // no documents adds VBS04 with the operation ID.
            if (ScriptState.OperationDocuments.Count == 0 && (!WorkMode.Value.HasValue || WorkMode.Value != 1))
            {
                ScriptState.AddError("VBS04", ScriptState.OPID.ToString());
                Terminate();
            }

            // More than one document is rejected in every mode, mode 1 included.
            if (ScriptState.OperationDocuments.Count > 1)
            {
                ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                Terminate();
            }

            // A null mode is treated as 0, so only an explicit 1 enters the bank checks.
            switch ((int)(WorkMode.Value ?? 0))
            {
                case 1:
                    if (EmitBankID.IsNull)
                    {
                        ScriptState.AddError("TEXT", "Не задан банк-эмитент.");
                        Terminate();
                    }
                    if (ExecBankID.IsNull)
                    {
                        ScriptState.AddError("TEXT", "Не задан исполняющий банк.");
                        Terminate();
                    }
                    break;
            }

            // Reached even after one of the Terminate calls above.
            base.OnStarting(activityParameters);
        }

        #endregion
    }
}
