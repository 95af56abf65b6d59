using System.Collections.Generic;
using QUARATOR.Business.Card;
using QUARATOR.Business.Money;
using QUARATOR.BusinessFactory;
using QUARATOR.Card.DALDAVEL.Applications.Activities;
using QUARATOR.Card.Model.Implementation;
using QUARATOR.Common;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Card.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Модель представления окна лимитов по карте: the activity limits of the card that the step's
    /// "ИДКарты" names, as its online parameters hold them; the window only shows them.
    /// </summary>
    public class CardLimitsViewModel : RBasePhaseViewModel
    {
        private RCardBase card;

        public CardLimitsViewModel(CardLimitsActivity activity)
            : base(activity)
        {
            if (activity.CardId == null || activity.CardId.IsNull)
            {
                ScriptState.AddError("TEXT", "Не задан идентификатор карты");
                activity.Terminate();
                return;
            }
            try
            {
                card = RBusinessObjectFactory.Current.GetObject(activity.CardId.Value.Value, typeof(RCardBase)) as RCardBase;
                card.Load();
                Title = "Лимиты по карте " + RCardBase.MakeMask(card.PAN);
            }
            catch (RGeneralException ex)
            {
                ScriptState.ErrorCollection.AddRange(ex.ErrorCollection);
                activity.Terminate();
            }
        }

        /// <summary>
        /// The card's activity limits; null when the card could not be loaded.
        /// </summary>
        public IList<ICardLimitActivityBase> LimitActivities
        {
            get { return card == null ? null : card.OnlineParameters.LimitActivities; }
        }

        /// <summary>
        /// Currency in which the limit amounts are set.
        /// </summary>
        public ICurrency LimitCurrency
        {
            get { return card == null ? null : card.OnlineParameters.Currency; }
        }
    }
}
