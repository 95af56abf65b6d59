using QUARATOR.CardFile.DALDAVEL.Applications.ViewModels;
using QUARATOR.CardFile.DALDAVEL.Presentation;
using QUARATOR.Core.OperationEngine;
using QUARATOR.View.Core;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.CardFile.DALDAVEL.Applications.Activities
{
    /// <summary>
    /// Форма просмотра исторической карты
    /// </summary>
    public class HistoricalCardDetailActivity : CardDetailActivity
    {
        #region Конструктор

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояние операции </param>
        public HistoricalCardDetailActivity(IScriptState scriptState)
            : base(scriptState)
        {
        }

        #endregion

        /// <summary>
        /// Получить представление
        /// </summary>
        /// <returns>Представление</returns>
        protected override IView OnGetView()
        {
            // This repeats the base view on purpose, so only the view model differs for historical
            // cards.
            return new CardDetailView();
        }

        /// <summary>
        /// Получить модель представления
        /// </summary>
        /// <returns>Модель представления</returns>
        protected override IViewModel OnGetViewModel()
        {
            // The historical view model replaces the base one while keeping the CardID parameter
            // inherited from the base class.
            return new HistoricalCardDetailViewModel(this);
        }

    }
}
