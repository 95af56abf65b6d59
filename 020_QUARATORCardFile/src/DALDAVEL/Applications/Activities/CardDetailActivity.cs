/*
 * Shows one card's details inside an operation step. The card ID comes in as a step parameter.
 * CardDetailView is paired with a CardDetailViewModel built from this activity. Because CardID is
 * public, the view model can read it through the activity.
 */
using QUARATOR.Activity.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Форма просмотра карты
    /// </summary>
    public class CardDetailActivity : RBasePhaseActivity
    {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState"></param>
        public CardDetailActivity(IScriptState scriptState) : base(scriptState)
        {

        }

        #endregion


        #region Свойства

        /// <summary>
        /// ID Карты
        /// </summary>
        [ActivityParameter(AlternativeName = "ИДКарты")]
        public NumberWrapper CardID { get; set; }

        #endregion
        #region Методы

        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            // HistoricalCardDetailActivity overrides both factory methods, reusing this same view
            // with a different view model.
            return new CardDetailView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The view model receives the activity itself, not the card ID value.
            return new CardDetailViewModel(this);
        }
        #endregion
    }
}
