using QUARATOR.Core;
using QUARATOR.Activity.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.Card.Process.Interfaces;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.ViewModel.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.ExternalSystem.Model.Interface;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность формы перевыпуска карт
    /// </summary>
    public class ReIssueCardsActivity : RBasePhaseActivity, ICardSetDistributionDepartmentByReportActivity
    {
        #region Конструктор
        ///<summary>
        /// Конструктор ФА.
        ///</summary>
        /// <param name="scriptState">Состояние операции</param>
        public ReIssueCardsActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }
        #endregion
        #region свойства

        /// <summary>
        /// Коды категорий дополнительной информации, значения которых должны передаваться в перевыпускаемую карту
        /// </summary>
        [ActivityParameter(AlternativeName = "СписокКодовКатегорийКопируемойДопИнформации")]
        public StringWrapper AdditionalInfoCopyCategories { get; set; }
        /// <summary>
        /// Не пересчитывать эмбоссируемое имя
        /// </summary>
        [ActivityParameter(AlternativeName = "НеПересчитыватьЭмбоссируемоеИмя")]
        public BoolWrapper NoRecalculateClientEmbossName { get; set; }
        /// <summary>
        /// Определять строго по группе типовых значений
        /// </summary>
        [ActivityParameter(AlternativeName = "ОпределятьСтрогоПоГруппеТиповыхЗначений")]
        public BoolWrapper FormedByCardGroup { get; set; }

        /// <summary>
        /// Программный идентификатор отчета, формирующего сопоставление подразделений и выдаваемых цифровых значений
        /// </summary>
        [ActivityParameter(AlternativeName = "ОтчетДляПолученияПодразделенийВыдачи")]
        public StringWrapper DistributionDepartmentReportName { get; set; }

        /// <summary>
        /// Параметры вызова отчета, формирующего сопоставление подразделений и выдаваемых цифровых значений
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыОтчетаДляПолученияПодразделенийВыдачи")]
        public StringWrapper DistributionDepartmentReportParameters { get; set; }

        /// <summary>
        /// Признак, нужно ли обнулять значения подразделений выдачи, если по переданному
        /// цифровому значению подразделений не найдено
        /// </summary>
        [ActivityParameter(AlternativeName = "ОбнулятьПодразделениеВыдачи")]
        public BoolWrapper NullDistributionDepartment { get; set; }

        #endregion
        #region Методы
        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            // The view model is given this activity, and it reads all the parameters above through
            // it.
            return new ReIssueCardsView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The activity implements ICardSetDistributionDepartmentByReportActivity, so the view
            // model can get the report name, its parameters and the flag for clearing the
            // department through that interface. Reissue here and new linked cards share this
            // contract.
            return new ReIssueCardsViewModel(this);
        }
        #endregion
    }
}
