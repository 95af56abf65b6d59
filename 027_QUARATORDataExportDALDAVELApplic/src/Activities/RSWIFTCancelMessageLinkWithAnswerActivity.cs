using QUARATOR.Core.OperationEngine;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.DataExport.DALDAVEL.Applications.Views;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность "Отмена связи сообщения SWIFT с ответом."
    /// </summary>
    public class RSWIFTCancelMessageLinkWithAnswerActivity : RBasePhaseActivity
    {
        #region Методы

        /// <summary>
        /// Конструктор
        /// </summary>
        public RSWIFTCancelMessageLinkWithAnswerActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // The view model receives this activity; the work is done in the view model.
            return new RSWIFTCancelMessageLinkWithAnswerViewModel(this);
        }

        /// <summary>
        /// Метод должен возвращать представление типа IView, 
        /// которое будет отображать данные из моделью представления, полученной в методе OnGetViewModel
        /// </summary>
        protected override IView OnGetView()
        {
            // The view binds to the view model returned by OnGetViewModel.
            return new RSWIFTCancelMessageLinkWithAnswerView();
        }
        #endregion
    }
}
