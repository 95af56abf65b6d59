using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Поиск клиента платежной системы по реквизитам карты
    /// </summary>
    public class UniversalFindPaymentClientByCardActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояние скрипта</param>
        public UniversalFindPaymentClientByCardActivity(QUARATOR.Core.OperationEngine.IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Метод события получения ViewModel
        /// </summary>
        /// <returns>ViewModel для активити</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
        {
            // The view model is handed this activity, so the provider name, the full name and the
            // card number below are read from it rather than passed one by one.
            return new UniversalFindPaymentClientByCardViewModel(this);
        }

        /// <summary>
        /// Метод события получения всех перечисленных View
        /// </summary>
        /// <returns>View активити</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
        {
            // A new view is built on each call; the search inputs live on the activity and the
            // view model, not on the view, so nothing carries over between calls.
            return new UniversalFindPaymentClientByCardView();
        }

        /// <summary>
        /// Внутреннее имя платежного провайдера
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ИмяВнешнейСистемы"
        )]
        public QUARATOR.Core.StringWrapper ProviderSystemName { get; set; }

        /// <summary>
        /// Фамилия
        /// </summary>
        [ActivityParameter(
            AlternativeName = "Фамилия"
        )]
        public QUARATOR.Core.StringWrapper LastName { get; set; }

        /// <summary>
        /// Имя
        /// </summary>
        [ActivityParameter(
            AlternativeName = "Имя"
        )]
        public QUARATOR.Core.StringWrapper FirstName { get; set; }

        /// <summary>
        /// Отчество
        /// </summary>
        [ActivityParameter(
            AlternativeName = "Отчество"
        )]
        public QUARATOR.Core.StringWrapper MiddleName { get; set; }

        /// <summary>
        /// Номер карты
        /// </summary>
        [ActivityParameter(
            AlternativeName = "НомерКарты"
        )]
        public QUARATOR.Core.StringWrapper CardNumber { get; set; }
    }
}
