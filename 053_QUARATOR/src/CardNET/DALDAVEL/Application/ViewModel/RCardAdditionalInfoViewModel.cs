/*
 * Holds the card passed at construction and exposes it through a read-only Card property that
 * never raises a change, since the reference is never replaced.
 */
using QUARATOR.Business.Card;

namespace QUARATOR.CardNET.DALDAVEL.Application.ViewModel
{
    /// <summary>
    /// Класс ViewModel карточки
    /// </summary>
    public class RCardAdditionalInfoViewModel : BaseViewModel
    {
        /// <summary>
        /// The card is stored as given, with no null check.
        /// </summary>
        public RCardAdditionalInfoViewModel(ICard card_)
        {
            card = card_;
        }

        /// <summary>
        /// Карточка
        /// </summary>
        private ICard card;

        /// <summary>
        /// Карточка
        /// </summary>
        public ICard Card
        {
            get
            {
                return card;
            }
        }
    }
}
