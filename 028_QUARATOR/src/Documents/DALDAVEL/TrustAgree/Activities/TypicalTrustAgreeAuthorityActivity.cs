/*
 * Drives the phase that shows the authorities in a trust document. The form's working mode comes
 * from the РежимРаботы parameter, and READ is the fallback. OnStarting checks ADD, EDIT, READ and
 * COPY starts: the operation must carry exactly one document, and that document must have primary
 * object type 1239. PRINT skips these checks. Any other mode records a TEXT error and terminates.
 * OnGetView and OnGetViewModel supply the authority screen and its model.
 */
using System;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.ActivitySupport;
using QUARATOR.Documents.DALDAVEL.TrustAgree.Presentation;
using QUARATOR.Documents.DALDAVEL.TrustAgree.ViewModels;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.Activities
{
    /// <summary>
    /// Фаза просмотра прав в доверенности.
    /// </summary>
    public class TypicalTrustAgreeAuthorityActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        /// <param name="scriptState">Контекст операции.</param>
        public TypicalTrustAgreeAuthorityActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Режим работы формы.
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected QUARATOR.Core.NumberWrapper WorkingModePhaseProperty { get; set; }
        /// <summary>
        /// Режим работы формы
        /// </summary>
        public QUARATOR.ViewModel.Core.ViewModelEditMode WorkingMode
        {
            get
            {
                // READ is returned when the parameter is not a number, is empty, or holds a number
                // that matches no member of the enum.
                QUARATOR.ViewModel.Core.ViewModelEditMode wp = QUARATOR.ViewModel.Core.ViewModelEditMode.READ;
                if (WorkingModePhaseProperty.IsNumber)
                {
                    if (WorkingModePhaseProperty.Value.HasValue)
                    {
                        // The decimal-to-Int32 cast drops any fraction, so 2.7 is tested as 2. A
                        // value outside the Int32 range throws OverflowException.
                        if (Enum.IsDefined(typeof(QUARATOR.ViewModel.Core.ViewModelEditMode), (Int32)WorkingModePhaseProperty.Value.Value))
                        {
                            wp = (QUARATOR.ViewModel.Core.ViewModelEditMode)((Int32)WorkingModePhaseProperty.Value.Value);
                        }
                    }
                }
                return wp;
            }
        }

        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new TypicalTrustAgreeAuthorityView();
        }
        /// <summary>
        /// Создание и инициализация модели представления для указанного рабочего режима.
        /// </summary>
        /// <returns>Возвращает модель представления.</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            return new TypicalTrustAgreeAuthorityViewModel(this);
        }

        /// <summary>
        /// Контроль правильности заполнения параметров активности при запуске.
        /// </summary>
        /// <param name="activityParameters">Параметры запуска</param>
        protected override void OnStarting(QUARATOR.Activity.Core.IActivityParameters activityParameters)
        {
            // WorkingMode is computed from the parameter on every access, so the switch and the
            // error message below each read it afresh.
            switch (WorkingMode)
            {
                case QUARATOR.ViewModel.Core.ViewModelEditMode.ADD:
                case QUARATOR.ViewModel.Core.ViewModelEditMode.EDIT:
                case QUARATOR.ViewModel.Core.ViewModelEditMode.READ:
                case QUARATOR.ViewModel.Core.ViewModelEditMode.COPY:
                    // Exactly one operation document is required, and OPDOC004 is reported with
                    // the operation id as its argument.
                    if (ScriptState.OperationDocuments.Count != 1)
                    {
                        ScriptState.AddError("OPERDOC004", ScriptState.OPID.ToString());
                        Terminate();
                    }

                    // The single document must have primary object type 1239, otherwise OPERDOC007
                    // is recorded.
                    if (ScriptState.OperationDocuments[0].PrimaryObjectTypeID != 1239)
                    {
                        ScriptState.AddError("OPERDOC007", ScriptState.OPID.ToString());
                        Terminate();
                    }
                    break;
                // Printing needs no document checks and goes straight to the base start.
                case QUARATOR.ViewModel.Core.ViewModelEditMode.PRINT:
                    break;
                default:
                    // The error text carries the mode's enum name, which lets the log show which
                    // mode was requested.
                    ScriptState.AddError("TEXT", string.Format("Реализация режима работы '{0}' задерживается!", WorkingMode.ToString()));
                    Terminate();
                    break;
            }
            // Called after the switch, for every mode that reaches this point.
            base.OnStarting(activityParameters);
        }
    }
}
