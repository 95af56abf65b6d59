using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    // Card limit activity collection for card (Read only)
    [RReadCollection("H_RCARD.GetCardLimitActivitiesCRS", AutoAddErrorParam = false, Method = RReadMethod.CollectionProcedure)]
    public class RCardLimitActivityCutOfHistoryCollection : RBaseObjectCollection<RCardLimitActivityCutOfHistory>
    {
        // Card replace
        private RCardBaseCutOfHistory objCard = null;

        // Constructor.
        public RCardLimitActivityCutOfHistoryCollection(RCardBaseCutOfHistory card)
        {
            // Save reference to card replace.
            Card = card;
        }

        /// <summary>
        /// Reference to card replace.
        /// </summary>
        [RNonServiceProperty]
        public RCardBaseCutOfHistory Card
        {
            // Card is settable after construction, so the HTID sent to the procedure reflects
            // whichever card is assigned at load time.
            get
            {
                return objCard;
            }
            set
            {
                objCard = value;
            }
        }

        /// <summary>
        /// Code list item identifier.
        /// </summary>
        [RServiceProperty("p_nHTID")]
        private decimal HTID
        {
            // Reads the history identifier through RObjectReference; a null Card throws here, and
            // a Card that is not an RObjectReference fails the cast, so Card must be set before
            // the collection loads.
            get
            {
                // Return identifier of the item in the list of card replacements.
                return ((RObjectReference)Card).HistoryID;
            }
        }
    }
}
