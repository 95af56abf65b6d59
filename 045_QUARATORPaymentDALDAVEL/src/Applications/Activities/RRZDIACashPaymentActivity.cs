#region Usings

using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Выполняет интерактивную процедуру проведения наличного расходного документа
    /// действует на карточки вирутальные
    /// </summary>
    public class DIACashPaymentActivity : RCommonBaseOperPhaseActivity
    {

        /// <summary>
        /// Создает Активити
        /// </summary>
        /// <param name="scriptState">контейнер данных сценария<see cref="IScriptState"/></param>
        public DIACashPaymentActivity(IScriptState scriptState) : base(scriptState) { }

        /// <summary>
        /// Получить представление активити
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            // A new view is created per call. The view model, created below, receives this
            // activity.
            return new DIACashPaymentView();
        }

        /// <summary>
        /// Получить модель представления для активити
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            // The constructor only forwards scriptState; this class adds no parameters of its own.
            return new DIACashPaymentViewModel(this);
        }

    }

    /// <summary>
    /// Выполняет интерактивную процедуру формирования платежного документа
    /// </summary>
    public class DIARemittancePaymentActivity : RCommonBaseOperPhaseActivity
    {

        /// <summary>
        /// Создает Активити
        /// </summary>
        /// <param name="scriptState">контейнер данных сценария<see cref="IScriptState"/></param>
        public DIARemittancePaymentActivity(IScriptState scriptState) : base(scriptState) { }

        /// <summary>
        /// Получить представление активити
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            return new DIARemittancePaymentView();
        }

        /// <summary>
        /// Получить модель представления для активити
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            // Same structure as DIACashPaymentActivity, with a different view and view model pair.
            return new DIARemittancePaymentViewModel(this);
        }
    }
}
