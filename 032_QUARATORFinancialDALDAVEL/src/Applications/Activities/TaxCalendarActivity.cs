/*
 * A phase activity that opens the tax calendar view and gives its view model the activity itself.
 * It exposes three parameters through read-only conversions: working mode, client ID and period
 * start. A missing mode value reads as 0 and a missing client ID reads as 0, while the begin date
 * stays nullable. ParamClientId and ParamBeginPeriod read the wrapper without a null check, unlike
 * TaxBaseEditActivity's agent and year parameters.
 */
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
    public class TaxCalendarActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Only forwards the script state to the phase base class.
        /// </summary>
        public TaxCalendarActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        /// Returns a new tax calendar view on each call.
        /// </summary>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            return new QUARATOR.Financial.DALDAVEL.Presentation.TaxAccounting.TaxCalendarView();
        }

        /// <summary>
        /// Only the activity is passed, so the view model sees whatever the parameter wrappers hold
        /// when it reads them.
        /// </summary>
        protected override ViewModel.Core.IViewModel OnGetViewModel()
        {
            return new QUARATOR.Financial.DALDAVEL.Applications.ViewModels.TaxCalendarViewModel(this);
        }

        /// <summary>
        /// рабочий режим
        /// </summary>
        [ActivityParameter(AlternativeName = "РежимРаботы")]
        protected NumberWrapper WorkingModeProperty { get; set; }

        /// <summary>
        /// рабочий режим
        /// </summary>
        public ViewModelEditMode WorkingMode { get { return WorkingModeProperty.Value == null ? 0 : (ViewModelEditMode)WorkingModeProperty.Value; } }

        /// <summary>
        /// ID клиента
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдКлиента")]
        protected NumberWrapper ClientIdProperty { get; set; }

        /// <summary>
        /// ID клиента
        /// </summary>
        public decimal ParamClientId { get { return ClientIdProperty.Value ?? 0; } }

        /// <summary>
        /// Начальная дата
        /// </summary>
        [ActivityParameter(AlternativeName = "ДатаНачала")]
        protected DateWrapper BeginPeriodProperty { get; set; }

        /// <summary>
        /// Начальная дата
        /// </summary>
        public System.DateTime? ParamBeginPeriod { get { return BeginPeriodProperty.Value; } }

    }
}
