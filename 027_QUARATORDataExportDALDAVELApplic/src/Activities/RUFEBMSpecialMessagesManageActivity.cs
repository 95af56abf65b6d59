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
    /// Активность "Действия со спецсообщениями УФЭБМ."
    /// </summary>
    public class RUFEBMSpecialMessagesManageActivity : RBasePhaseActivity
    {
        #region Общие свойства

        /// <summary>
        /// Идентификатор специального сообщения
        /// </summary>
        public Core.NumberWrapper EPDID { get; set; }

        #endregion

        #region Методы

        /// <summary>
        /// Конструктор
        /// </summary>
        public RUFEBMSpecialMessagesManageActivity(IScriptState scriptState)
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
            return new RUFEBMSpecialMessagesManageView();
        }

        /// <summary>
        /// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // Passes this activity so the view model can read EPDID.
            return new RUFEBMSpecialMessagesManageViewModel(this);
        } 
        #endregion
    }
}
