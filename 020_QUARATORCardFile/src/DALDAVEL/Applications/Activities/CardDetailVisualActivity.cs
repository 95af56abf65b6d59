/*
 * Shows a card's details from a card object already in memory instead of an operation script. The
 * constructor takes no script state. The caller must assign Card before the view model is
 * requested, because OnGetViewModel passes its value at that moment.
 */
using QUARATOR.Activity.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ViewModel.Core;
using QUARATOR.View.Core;
using QUARATOR.Card.Model.Implementation;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Форма просмотра карты
    /// </summary>
    public class CardDetailVisualActivity : RBaseEditableVisualActivity
    {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        public CardDetailVisualActivity():base()
        {

        }

        #endregion


        #region Свойства

        /// <summary>
        /// Визуальный объект
        /// </summary>
        public RCardBase Card { get; set; }

        #endregion
        #region Методы

        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            // This uses the same view as CardDetailActivity; only the source of the card data
            // differs.
            return new CardDetailView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {

            // The card is passed as it stands, so it is null if it was never set.
            return new CardDetailViewModel((IActivity)this, Card);
        }
       
        #endregion
    }
}
