/*
 * Card design collections read from the database. One service reads all designs keyed by B19DECO;
 * RCardDisingCollection reads a list with AgreeND as its service parameter and offers lookups by
 * design code.
 */
using System.Collections.Generic;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Card.Model.Implementation
{
    [RReadCollection("RCARD_NET.CardDesigns_GetCRS", Method = RReadMethod.Client, ColID = "B19DECO")]
    internal class RReadAllCardDesignCollectionService : RCollectionServiceAdapter
    {
        public RReadAllCardDesignCollectionService()
            : base()
        { }
    }

    [RReadCollection("rcard_net.GET_CARD_DISIN_LIST", "B19DECO", RReadMethod.Client)]
    public class RCardDisingCollection :
        RObjectCollection<ICardDising>,
        ICardDisingCollection

    {
        public RCardDisingCollection(decimal agreeID)
            : base()
        {
            this.AgreeND = agreeID;
        }

        public RCardDisingCollection()
            : base()
        { }

        public RCardDisingCollection(IEnumerable<ICardDising> coll) : base(coll) 
        { 
        
        }

        [RServiceProperty("AgreeND")]
        public decimal AgreeND { get; private set; }

        #region ICardDisingCollection Members

        /// <summary>
        /// Linear search that returns the first match's Name, or an empty string rather than null
        /// when no design has the code.
        /// </summary>
        public string getDisgnName(int disignCode)
        {
            string result = "";
            // The foreach casts each element to RCardDising.
            foreach (RCardDising disign in this)
            {
                if (disign.ID == disignCode)
                {
                    result = disign.Name;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Same search as getDisgnName, but returns the design itself, or null when none matches.
        /// This method takes a decimal code, while getDisgnName takes an int.
        /// </summary>
        public ICardDising getDisgn(decimal disignCode)
        {
            RCardDising result = null;
            foreach (RCardDising disign in this)
            {
                if (disign.ID == disignCode)
                {
                    result = disign;
                    break;
                }
            }
            return result;
        }

        #endregion
    }
}
