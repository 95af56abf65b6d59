using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Создание перевода
    /// </summary>
    public class UnionProviderRemittanceCreatorActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояние скрипта</param>
        public UnionProviderRemittanceCreatorActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Метод события получения ViewModel
        /// </summary>
        /// <returns>ViewModel для активити</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // The view model gets this activity itself, so it reads the script parameters below at
            // the time it is built; a parameter set after this call may not reach the screen.
            return new UnionProviderRemittanceCreatorViewModel(this);
        }

        /// <summary>
        /// Метод события получения всех перечисленных View
        /// </summary>
        /// <returns>View активити</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            // A fresh view is made on every call; it holds no state of its own, and the matching
            // view model above is what it displays.
            return new UnionProviderRemittanceCreatorView();
        }

        /// <summary>
        /// Валюта перевода
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ВалютаПеревода"
        )]
        public QUARATOR.Core.NumberWrapper RemittanceCurrency { get; set; }

        /// <summary>
        /// Сумма перевода
        /// </summary>
        [ActivityParameter(
            AlternativeName = "СуммаПеревода"
        )]
        public QUARATOR.Core.NumberWrapper RemittanceAmount { get; set; }

        /// <summary>
        /// Внутреннее имя платежного провайдера
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ИмяПровайдера"
        )]
        public QUARATOR.Core.StringWrapper ProviderSystemName { get; set; }

        /// <summary>
        /// Код точки выплаты
        /// </summary>
        [ActivityParameter(
            AlternativeName = "КодТочкиВыплаты"
        )]
        public QUARATOR.Core.StringWrapper PointOfServiceCode { get; set; }

    }
}
