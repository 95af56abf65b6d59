/*
 * Interface step that supplies a fixed view and a view model built around this activity. It stops
 * the step when its LTYP value is empty.
 */
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Extensions;
using QUARATOR.Business.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    public class MigomLimitManagerPhaseActivity : RBasePhaseActivity
    {
        #region Свойства

        /// <summary>
        /// Параметр типа управления в соответствии с правилом получения типа управления
        /// </summary>
        public NumberWrapper LTYP { get; set; }
        #endregion

        #region Конструктор

        public MigomLimitManagerPhaseActivity(IScriptState scriptState)
            : base(scriptState)
        {

        }
        #endregion

        #region Переопределенные методы

        protected override IView OnGetView()
        {
            return new MigomLimitManagerView();
        }

        protected override IViewModel OnGetViewModel()
        {
            return new MigomLimitManagerViewModel(this);
        }

        protected override void OnStarted()
        {
            base.OnStarted();

            // The check runs only after base.OnStarted has finished. An empty LTYP adds error
            // R0117 naming LTYP and terminates the step, while a null LTYP wrapper would throw
            // NullReferenceException instead.
            if (!LTYP.Value.HasValue)
            {
                ScriptState.ErrorCollection.Add(new RError("R0117", "LTYP"));
                this.Terminate();
            }

        }
        #endregion
    }
}
