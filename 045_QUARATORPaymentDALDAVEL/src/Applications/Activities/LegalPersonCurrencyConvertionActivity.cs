#region Usings

using QUARATOR.Activity.Core;
using QUARATOR.Business.BankTopology.Financial;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

#endregion

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Предоставляет интерфейс для перевода рублей в доллары и обратно для юридических лиц-клиентов.
    /// </summary>
    public class LegalPersonCurrencyConvertionActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Создает Активити
        /// </summary>
        /// <param name="scriptState">контейнер данных сценария<see cref="IScriptState"/></param>
        public LegalPersonCurrencyConvertionActivity(IScriptState scriptState) : base(scriptState)
        { }

        /// <summary>
        /// Получить модель представления для активити
        /// </summary>
        /// <returns></returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model gets this activity and reads DocumentID, WorkMode and DebitAccountID
            // through it. They have no default and stay null until set.
            return new LegalPersonCurrencyConvertionViewModel(this);
        }
        /// <summary>
        /// Получить представление активити
        /// </summary>
        /// <returns></returns>
        protected override IView OnGetView()
        {
            return new LegalPersonCurrencyConvertionView();
        }

        /// <summary>
        /// Номер документа.
        /// </summary>
        public NumberWrapper DocumentID { get; set; }

        /// <summary>
        /// Режим работы
        /// </summary>
        public NumberWrapper WorkMode { get; set; }

        /// <summary>
        /// Идентификатор счета списания
        /// </summary>
        public NumberWrapper DebitAccountID { get; set; }

    }

}
