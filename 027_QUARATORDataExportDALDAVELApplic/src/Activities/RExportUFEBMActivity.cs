using Common = QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using Core = QUARATOR.Core;
using Activity = QUARATOR.Activity;
using QUARATOR.Controls.RMessageBox;
using QUARATOR.CoreActivities;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.DataExport.DALDAVEL.Applications.Views;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность "Выгрузка в УФЭБМ."
    /// </summary>
    public class RExportUFEBMActivity : RBasePhaseActivity
    {
        #region Методы

        /// <summary>
        /// Конструктор
        /// </summary>
        public RExportUFEBMActivity(IScriptState scriptState)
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
            return new RExportUFEBMView();
        }

        /// <summary>
        /// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // The view model receives this activity and can read CorrespondentAccountID from it.
            return new RExportUFEBMViewModel(this);
        } 
        #endregion

        #region Общие свойства

        /// <summary>
        /// Идентификатор корреспондентского счета
        /// </summary>        
        public Core.NumberWrapper CorrespondentAccountID { get; set; }

        #endregion
    }
}
