using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
    {
    /// <summary>
    /// Активность, для фазы распределения платежа
    /// </summary>
    public class DistributePaymentActivity : RBasePhaseActivity
        {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Экземпляр интерфейса скрипта состояния операции</param>
        public DistributePaymentActivity( IScriptState scriptState )
        : base(scriptState)
            {
            } // DistributePaymentActivity( IScriptState scriptState )
        #endregion Конструктор

        #region Методы базового класса

        /// <summary>
        /// 
        /// Создает соответствующую модель связывания для вида <see cref="QUARATOR.Payment.DALDAVEL.Applications.Activities.DistributePaymentActivity"/>.
        /// 
        /// </summary>
        /// <returns>Новая модель вида для связывания.</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
            {
            // The view model reads both report names from this activity.
            return new DistributePaymentViewModel( this );
            } // OnGetViewModel()
        /// <summary>
        /// Получить View для данной активности. View является окном отображения данных 
        /// и интерфейсом для взаимодействия с пользователем.
        /// Метод вызывается фреймворком при необходимости использования View. 
        /// В любой фазе может использоваться несколько разных активностей и активность выбирает View.
        /// </summary>
        /// <returns>View, используемый для данной активности или null, если View не требуется.</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
            {
            return new DistributePaymentView();
            }// GetView()
        /// <summary>
        /// Можно использовать для модификации входных параметров до проверки и обработки входных параметров.
        /// </summary>
        /// <param name="activityParameters">Значения входных параметров</param>
        protected override void OnStarting( IActivityParameters activityParameters )
            {
            // Starting is left entirely to the base class, so both report names may arrive null.
            base.OnStarting( activityParameters );
            }// OnStarting( IActivityParameters activityParameters ) 
        #endregion Методы базового класса

        #region Параметры активности
        /// <summary>
        /// Имя отчета
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ИмяОтчета"
            )]
        public StringWrapper ReportName{ get; set; }

        /// <summary>
        /// Имя отчета задолженностей
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ИмяОтчетаЗадолженностей"
            )]
        public StringWrapper ReportDebtName{ get; set; }

        #endregion Параметры активности
        }// class DistributePaymentActivity
    }// namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
