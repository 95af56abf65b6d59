using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;
using QUARATOR.Activity.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Активность формы продления карт
    /// </summary>
    public class ProlongCardsActivity : RBasePhaseActivity
    {
        /* Конструктор */
        ///<summary>
        /// Конструктор ФА.
        ///</summary>
        /// <param name="scriptState">Состояние операции</param>
        public ProlongCardsActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        /* Методы */
        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            // This activity declares no parameters, so the view model works only from the script
            // state.
            return new ProlongCardsView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model is given this activity, which carries the script state.
            return new ProlongCardsViewModel(this);
        }
    }
}
