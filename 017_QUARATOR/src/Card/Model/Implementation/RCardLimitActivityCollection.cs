/*
 * Reads the limit activities of one card through the collection procedure named in the attribute,
 * and offers a cached two-entry placeholder collection for cards with nothing loaded. The
 * constructor that takes a card number fills the collection right away. The parameterless
 * constructor leaves it empty, and the placeholder is built with that one.
 */
using QUARATOR.Common;
using System.Collections.Generic;
using QUARATOR.Collection;
using QUARATOR.Business.Card;

namespace QUARATOR.Card.Model.Implementation
{
    [RReadCollection("rcard_net.GET_CARD_LimitActCol", Method=RReadMethod.CollectionProcedure)]
    public class RCardLimitActivityCollection : RBaseObjectCollection<ICardLimitActivity>, ICardLimitActivityCollection
    {
        [RServiceProperty("CardNumber")]
        public string CardNumber { get; private set; }

        private ICardLimitActivityCollection emptyLimitActivitiesList;

        public RCardLimitActivityCollection(string cardNumver)
        {
            // CardNumber is set before Load() so the card number is already on the object when
            // loading runs.
            CardNumber = cardNumver;
            Load();
        }
        public RCardLimitActivityCollection()
        { 
        }
        
        public ICardLimitActivityCollection EmptyLimitActivityCollection
        {
            get
            {
                // The placeholder is built on first access and kept for the life of this instance,
                // so every later read returns the same two objects.
                if (emptyLimitActivitiesList == null)
                {
                    emptyLimitActivitiesList = new RCardLimitActivityCollection();
                    RCardLimitActivity limitActivity = new RCardLimitActivity
                            {
                                New = true
                            };
                    limitActivity.ActivityVariant = LimitActivityVariants.First;
                    limitActivity.SetEmpty();
                    ((ICollection<ICardLimitActivity>)emptyLimitActivitiesList).Add(limitActivity);
                    
                    var secondLimitActivity = new RCardLimitActivity 
                            {
                                New = true
                            };
                    secondLimitActivity.SetEmpty();
                    secondLimitActivity.ActivityVariant = LimitActivityVariants.Second;
                    ((ICollection<ICardLimitActivity>)emptyLimitActivitiesList).Add(secondLimitActivity);
                }

                return emptyLimitActivitiesList;
            }
        }
    }
}
