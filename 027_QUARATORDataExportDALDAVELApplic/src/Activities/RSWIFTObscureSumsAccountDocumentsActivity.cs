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
    /// Активность "Утаивание сумм по документам SWIFT."
    /// </summary>
    public class RSWIFTObscureSumsAccountDocumentsActivity : RBasePhaseActivity
    {
        #region Методы

        /// <summary>
        /// Конструктор
        /// </summary>
        public RSWIFTObscureSumsAccountDocumentsActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /// <summary>
        /// Метод должен возвращать экземпляр класса, унаследованного от базового ViewModel
        /// </summary>
        protected override IViewModel OnGetViewModel()
        {
            // Passes this activity so the view model can read CorrespondentAccountID.
            return new RSWIFTObscureSumsAccountDocumentsViewModel(this);
        }

        /// <summary>
        /// Метод должен возвращать представление типа IView, 
        /// которое будет отображать данные из моделью представления, полученной в методе OnGetViewModel
        /// </summary>
        protected override IView OnGetView()
        {
            // The view binds to the view model returned by OnGetViewModel.
            return new RSWIFTObscureSumsAccountDocumentsView();
        }
        #endregion

        #region Общие свойства

        /// <summary>
        /// Идентификатор корреспондентского счёта
        /// </summary>
        public Core.NumberWrapper CorrespondentAccountID { get; set; }

        #endregion
    }
}
