using QUARATOR.Core.OperationEngine;
using Core = QUARATOR.Core;
using QUARATOR.DataExport.DALDAVEL.Applications.ViewModels;
using QUARATOR.DataExport.DALDAVEL.Applications.Views;
using QUARATOR.Activity.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.DataExport.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность "Сообщение MT202."
    /// </summary>
    public class RSWIFTMT202Activity : RBasePhaseActivity
    {
        #region Методы

        /// <summary>
        /// Конструктор
        /// </summary>
        public RSWIFTMT202Activity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // Passes this activity so the view model can read MessageID, SourceMessageID and
            // WorkMode.
            return new RSWIFTMT202ViewModel(this);
        }

        /// <summary>
        /// Метод должен возвращать представление типа IView, 
        /// которое будет отображать данные из моделью представления, полученной в методе OnGetViewModel
        /// </summary>
        protected override IView OnGetView()
        {
            // The view binds to the view model returned by OnGetViewModel.
            return new RSWIFTMT202View();
        }
        #endregion

        #region Общие свойства

        /// <summary>
        /// Идентификатор сообщения
        /// </summary>
        public Core.NumberWrapper MessageID { get; set; }

        /// <summary>
        /// Идентификатор исходного сообщения
        /// </summary>
        public Core.NumberWrapper SourceMessageID { get; set; }

        /// <summary>
        /// Режим работы
        /// </summary>
        public Core.NumberWrapper WorkMode { get; set; }

        #endregion
    }
}
