using QUARATOR.Activity.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ExternalSystem.Model.Interface;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность формы выпуска новых связанных карт
    /// </summary>
    public class NewLinkCardsActivity : RBasePhaseActivity, ICardSetDistributionDepartmentByReportActivity
    {
        ///<summary>
        /// Конструктор ФА.
        ///</summary>
        /// <param name="scriptState">Состояние операции</param>
        public NewLinkCardsActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            // A new view is built on every call, and it pairs with the view model returned below.
            return new NewLinkCardsView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model reads the parameters declared below, including the ones for the
            // distribution department report that come from
            // ICardSetDistributionDepartmentByReportActivity. ReIssueCardsActivity exposes the
            // same set through that interface.
            return new NewLinkCardsViewModel(this);
        }

        /// <summary>
        /// Определять строго по группе типовых значений
        /// </summary>
        [ActivityParameter(AlternativeName = "ОпределятьСтрогоПоГруппеТиповыхЗначений")]
        public BoolWrapper FormedByCardGroup { get; set; }

        /// <summary>
        /// Карта для владельца договора
        /// </summary>
        [ActivityParameter(AlternativeName = "КартаДляВладельцаДоговора")]
        public BoolWrapper CardForAgreeOwner { get; set; }

        /// <summary>
        /// Определять эмбоссируемое имя по основной карте
        /// </summary>
        [ActivityParameter(AlternativeName = "ОпределятьЭмбоссируемоеИмяПоОсновнойКарте")]
        public BoolWrapper ClientEmbossingNameByAgreeOwner { get; set; }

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
    }
}
