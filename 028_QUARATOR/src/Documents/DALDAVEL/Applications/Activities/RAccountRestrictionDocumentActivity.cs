/*
 * Prepares the phase for an account restriction document. When the phase starts, the mode
 * parameter is turned into WorkingMode, defaulting to View when the parameter holds no value, and
 * then the base start runs. RAccountRestrictionDocumentViewModel receives the activity itself, and
 * RAccountRestrictionDocumentView displays it.
 */
using QUARATOR.Business.BankOperation;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.Documents.DALDAVEL.Presentation;
using QUARATOR.Documents.DALDAVEL.Applications.ViewModels;
using QUARATOR.Core.ErrorHandling;
using QUARATOR.Business.Core;

namespace QUARATOR.Documents.DALDAVEL.Applications.Activities

{
    /// <summary>
    /// Документ об Ограничении на счете
    /// Имя в библиотеке : Документы-DALDAVEL-Применения-Действия
    /// </summary>
    public class RAccountRestrictionDocumentActivity : QUARATOR.Activity.Core.RBasePhaseActivity
    {
        public RAccountRestrictionDocumentActivity(IScriptState scriptState)
            : base(scriptState) { }

        #region Параметры действия
        /// <summary>
        /// ИДСчета
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ИДСчета")]
        public NumberWrapper AccountID { get; set; }

        /// <summary>
        /// Режим работы документа
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkingModePhaseProperty { get; set; }

        /// <summary>
        /// Ид документа (открывается если передали)
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ИДДокумента")]
        public NumberWrapper DocumentID { get; set; }

        /// <summary>
        /// Ид категории ТО
        /// </summary>
        [QUARATOR.Activity.Core.ActivityParameterAttribute(AlternativeName = "ИДКатегорииТиповогоОграничения")]
        public NumberWrapper TypicalRestrictionCategoryID { get; set; }

        /// <summary>
        /// Режим отображения
        /// </summary>
        public ViewModelEditMode WorkingMode { get; private set; }

        #endregion

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new RAccountRestrictionDocumentView(); ;
        }

        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // The view model gets the whole activity and can read AccountID, DocumentID,
            // TypicalRestrictionCategoryID and WorkingMode from it.
            return new RAccountRestrictionDocumentViewModel(this);
        }
        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters activityParameters)
        {
            // WorkingMode has a private setter and is assigned only here, so before OnStarting it
            // holds the enum's default value.
            if (this.WorkingModePhaseProperty.IsNull)
            {
                this.WorkingMode = ViewModelEditMode.View;
            }
            else
            {
                // The decimal is truncated to int and cast without an enum check, e.g. 2.7 becomes
                // (ViewModelEditMode)2.
                this.WorkingMode = (ViewModelEditMode)(int)this.WorkingModePhaseProperty.Value.Value;
            }
            // Runs after WorkingMode is assigned, so the mode is already decided when the base
            // start logic executes.
            base.OnStarting(activityParameters);
        }
    }
}
