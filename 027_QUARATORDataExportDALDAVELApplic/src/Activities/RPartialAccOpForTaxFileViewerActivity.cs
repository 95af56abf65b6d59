using Common = QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using Activity = QUARATOR.Activity;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.DataExport.DALDAVEL.Applications.Views;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность "Просмотр пакетов документов на открытие счетов."
    /// </summary>
    public class RPartialAccOpForTaxFileViewerActivity : RBasePhaseActivity
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public RPartialAccOpForTaxFileViewerActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #region Общие свойства

        /// <summary>
        /// Номер запроса
        /// </summary>
        public Core.NumberWrapper InqueryNumber { get; set; }

        #endregion

        #region Методы

        /// <summary>
        /// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // Passes this activity so the view model can read InqueryNumber.
            return new RPartialAccOpForTaxFileViewerViewModel(this);
        }

        /// <summary>
        /// Метод должен возвращать представление типа IView, 
        /// которое будет отображать данные из моделью представления, полученной в методе OnGetViewModel
        /// </summary>
        protected override IView OnGetView()
        {
            // The view binds to the view model returned by OnGetViewModel.
            return new RPartialAccOpForTaxFileViewerView();
        }
        #endregion
    }
}
