using Common = QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using Core = QUARATOR.Core;
using Activity = QUARATOR.Activity;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.DataExport.DALDAVEL.Applications.Views;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность "Экспорт в налоговую инспекцию."
    /// </summary>
    public class RExportToTaxInspectionActivity : RBasePhaseActivity
    {
        #region Методы

        /// <summary>
        /// Конструктор
        /// </summary>
        public RExportToTaxInspectionActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Метод должен возвращать представление типа IView, 
        /// которое будет отображать данные из моделью представления, полученной в методе OnGetViewModel
        /// </summary>
        protected override IView OnGetView()
        {
            // The view binds to the view model returned by OnGetViewModel.
            return new RExportToTaxInspectionView();
        }

        /// <summary>
        /// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // Passes this activity so the view model can read the operation, signer and report
            // properties below.
            return new RExportToTaxInspectionViewModel(this);
        }

        #endregion

        #region Общие свойства

        /// <summary>
        /// Идентификатор операции
        /// </summary>
        public Core.NumberWrapper OperationID { get; set; }

        /// <summary>
        /// Должность 
        /// </summary>
        public Core.StringWrapper SPost { get; set; }

        /// <summary>
        /// Телефон
        /// </summary>
        public Core.StringWrapper SPhone { get; set; }

        /// <summary>
        /// Идентификатор ФИО руководителя банка
        /// </summary>
        public Core.StringWrapper FIOBankEMID { get; set; }

        /// <summary>
        /// Идентификатор Должности руководителя банка
        /// </summary>
        public Core.StringWrapper PostBankEMID { get; set; }

        /// <summary>
        /// Путь к отчёту о налоговых событиях
        /// </summary>
        public Core.StringWrapper TaxEventsReport { get; set; }

        /// <summary>
        /// Путь к отчёту о налоговых сообщениях
        /// </summary>
        public Core.StringWrapper TaxMessagesReport { get; set; }

        /// <summary>
        /// Фамилия ответственного лица.
        /// </summary>
        public QUARATOR.Core.StringWrapper SFamily { get; set; }


        #endregion
    }
}
