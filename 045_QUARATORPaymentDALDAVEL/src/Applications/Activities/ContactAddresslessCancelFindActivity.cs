using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;
using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
    {
    /// <summary>
    /// Активность, для фазы ввода данных для операции поиска перевода
    /// </summary>
    public class ContactAddresslessCancelFindActivity : RBasePhaseActivity
        {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Экземпляр интерфейса скрипта состояния операции</param>
        public ContactAddresslessCancelFindActivity( IScriptState scriptState )
        : base(scriptState)
            {
            } // ContactAddresslessCancelFindActivity( IScriptState scriptState )

        #endregion Конструктор

        #region Методы базового класса
        /// <summary>
        /// 
        /// Создает соответствующую модель связывания для вида <see cref="QUARATOR.Payment.DALDAVEL.Applications.Activities.ContactAddresslessCancelFindActivity"/>.
        /// 
        /// </summary>
        /// <returns>Новая модель вида для связывания.</returns>
        protected override QUARATOR.ViewModel.Core.IViewModel OnGetViewModel()
            {
            // The view model reads ReportName, TRN and ID from this activity. None of them has a
            // default, so each may be null if the phase does not supply it.
            return new ContactAddresslessCancelFindViewModel( this );
            }// protected override IViewModel OnGetViewModel()
        /// <summary>
        /// Получить View для данной активности. View является окном отображения данных 
        /// и интерфейсом для взаимодействия с пользователем.
        /// Метод вызывается фреймворком при необходимости использования View. 
        /// В любой фазе может использоваться несколько разных активностей и активность выбирает View.
        /// </summary>
        /// <returns>View, используемый для данной активности или null, если View не требуется.</returns>
        protected override QUARATOR.View.Core.IView OnGetView()
            {
            // One fixed search screen is used whatever parameters arrive.
            return new ContactAddresslessCancelFindView();
            }// GetView()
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
        /// Номер перевода
        /// </summary>
        [ActivityParameter(
            AlternativeName = "НомерПеревода"
            )]
        public StringWrapper TRN { get; set; }

        /// <summary>
        /// ID перевода
        /// </summary>
        [ActivityParameter(
            AlternativeName = "ИДПеревода"
            )]
        public NumberWrapper ID { get; set; }
        #endregion Параметры активности
        }// class ContactAddresslessCancelFindActivity
    }// namespace QUARATOR.Payment.DALDAVEL.Applications.Activities
