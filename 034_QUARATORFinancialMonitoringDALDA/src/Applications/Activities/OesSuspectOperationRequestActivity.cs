/*
 * A phase activity that adds no parameters or start-up checks of its own, and only supplies a
 * request view and a view model bound to itself.
 */
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;
using QUARATOR.FinancialMonitoring.DALDAVEL.Presentation;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities
{
    public class OesSuspectOperationRequestActivity : RBasePhaseActivity
    {
        #region Конструкторы
        /// <summary>
        /// Hands the script state straight to the base class; no other setup happens here.
        /// </summary>
        public OesSuspectOperationRequestActivity(IScriptState scriptState) : base(scriptState)
        {
        }
        #endregion

        /// <summary>
        /// Создает визуального представления
        /// <returns>Визуальное представление</returns>
        /// </summary>
        protected override IView OnGetView()
        {
            return new OesSuspectOperationRequestView();
        }

        /// <summary>
        /// Создает ViewModel для работы с данными активности
        /// <returns>ViewModel фазы</returns>
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // The view model is given this activity so it can read the activity's state, and a new
            // instance is built on every call.
            return new OesSuspectOperationRequestViewModel(this);
        }
    }
}
