using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Действие интерфейсного этапа регистрации выплаты по подходящим переводам
    /// </summary>
    public class UniversalFindPayOutRemittanceActivity : RBasePhaseActivity
    {
        #region Свойства

        /// <summary>
        /// Системное имя провайдера
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "СистемноеИмяПровайдера")]
        public StringWrapper ProviderSystemName { get; set; }

        /// <summary>
        /// Имя услуги выплаты
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ИмяУслугиВыплаты")]
        public StringWrapper ServiceName { get; set; }

        /// <summary>
        /// Условие контроля номера перевода
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ПравилоВводаНомераПеревода")]
        public StringWrapper ControlNumberRegExpRule { get; set; }

        /// <summary>
        /// Список доступных статусов перевода для выплаты
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "СписокРазрешенныхСтатусов")]
        public StringWrapper AvailableStatusList { get; set; }

        /// <summary>
        /// Идентификатор шаблона параметров
        /// </summary>
        [ActivityParameterAttribute(AlternativeName = "ИДШаблонаПараметров")]
        public NumberWrapper TemplateID { get; set; }
        #endregion

        #region Конструкторы

        /// <summary>
		///  Конструктор класса
		/// </summary>
		/// <param name="scriptState">Состояние сценария</param>
        public UniversalFindPayOutRemittanceActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #endregion

        #region Выполнение действия
        /// <summary>
        /// All search and payout logic is in the view model; this step only supplies the
        /// parameters, such as the provider name, the number rule and the allowed statuses.
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            return new UniversalFindPayOutRemittanceViewModel(this);
        }

        protected override IView OnGetView()
        {
            return new UniversalFindPayOutRemittanceView();
        }
        #endregion
    }
}
