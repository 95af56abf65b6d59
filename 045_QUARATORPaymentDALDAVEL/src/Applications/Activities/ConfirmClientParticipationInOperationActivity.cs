using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
    {
    /// <summary>
    /// Активность, для фазы подтверждения участия клиента в операции
    /// </summary>
    public class ConfirmClientParticipationInOperationActivity : RBasePhaseActivity
        {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Экземпляр интерфейса скрипта состояния операции</param>
        public ConfirmClientParticipationInOperationActivity( IScriptState scriptState )
        : base(scriptState)
            {
            } // ConfirmClientParticipationInOperationActivity( IScriptState scriptState )

        #endregion Конструктор

        #region Методы базового класса

        /// <summary>
        /// Получить View для данной активности. View является окном отображения данных 
        /// и интерфейсом для взаимодействия с пользователем.
        /// Метод вызывается фреймворком при необходимости использования View. 
        /// В любой фазе может использоваться несколько разных активностей и активность выбирает View.
        /// </summary>
        /// <returns>View, используемый для данной активности или null, если View не требуется.</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
            {
            return new ConfirmClientParticipationInOperationView();
            }//GetView()
		/// <summary>
		/// ViewModel, в который усанавливается конкретный View
		/// </summary>
		protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
			{
			// This view model handles the whole confirmation exchange. The activity only carries
			// the parameters.
			return new ConfirmClientParticipationInOperationViewModel( this );
			}// protected override ViewModel.Core.IViewModel OnGetViewModel()

        /// <summary>
        /// Обработка перед запуском
        /// Вызывается при запуске активности.
        /// </summary>
        protected override void OnStarting(IActivityParameters activityParameters)
            {
            // The base start is all that runs; no parameter is validated here, so each one may
            // arrive null.
            base.OnStarting(activityParameters);
            }
        #endregion Методы базового класса

        #region Параметры активности
        /// <summary>
        /// Идентификатор клиента, которому требуется отправить уведомление
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ИДКлиента"
            )]
        public NumberWrapper ClientID { get; set; }

        /// <summary>
        /// Идентификатор документа, который необходимо получить
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ИДОперационногоДокумента"
            )]
        public NumberWrapper OperationDocumentID { get; set; }

        /// <summary>
        /// Идентификатор типа информационного уведомления
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ИДТипаИнформационногоУведомления"
            )]
        public NumberWrapper TypicalNotificationFormID { get; set; }

        /// <summary>
        /// Канал доставки информационного уведомления
        /// </summary>
        [ActivityParameter(
            AlternativeName = "КаналДоставкиУведомления"
            )]
        public NumberWrapper TypicalNotificationChannelID { get; set; }

        /// <summary>
        /// Типовая операция, используемая для доставки информационных уведомлений по подтверждению
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ТиповаяОперацияДоставкиУведомления"
            )]
        public NumberWrapper TypicalOperationForNotificationDelivery { get; set; }//ТиповаяОперацияДоставкиУведомления

        /// <summary>
        /// Типовая операция, используемая для подтверждения ввода кода, полученного клиентом
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ТиповаяОперацияПодтверждения"
            )]
        public NumberWrapper TypicalOperationForCodeConfirmation { get; set; }//ТиповаяОперацияПодтверждения

        /// <summary>
        /// Количество попыток неверного ввода кода подтверждения
        /// </summary>
        [ActivityParameter(
            AlternativeName = "КоличествоПопытокВводаПотверждения"
            )]
        public NumberWrapper NumberOfWrongAttempts { get; set; }

        /// <summary>
        /// Допустимый интервал времени для совершения операции по подтверждению участия клиента 
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ДопустимыйИнтервалВводаПодтверждения"
            )]
        public NumberWrapper AllowableTimeInterval { get; set; }

        /// <summary>
        /// Формула формирования кода подтверждения операции
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ФункцияФормированияКодаПодтверждения"
            )]
        public StringWrapper ConfirmationCodeCreationRule { get; set; }//ФункцияФормированияКодаПодтверждения

        /// <summary>
        /// Результат подтверждения клиентом возможности совершения операции
        /// </summary>
        [ActivityParameter(
            AlternativeName = "РезультатРаботы"
            )]
        public NumberWrapper ResultValue { get; set; }

        /// <summary>
        /// Маска контактной информации
        /// </summary>
        [ActivityParameter(
            AlternativeName = "МаскаОтображенияКонтактнойИнформации"
            )]
        public StringWrapper MaskForContactInfo { get; set; }

        /// <summary>
        /// Идентификатор контактной информации
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ИДКонтактнойИнформации"
            )]
        public NumberWrapper ContactInfoID { get; set; }

        /// <summary>
        /// Источник ошибки подтверждения клиентом возможности совершения операции
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ИсточникОшибкиПодтверждения"
            )]
        public NumberWrapper ConfirmationErrorReason { get; set; }//ИсточникОшибкиПодтверждения
        #endregion Параметры активности
        }// class ConfirmClientParticipationInOperationActivity
    }// namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
