/*
 * Supplies the values for the RCARD.GetExperDate service, whose Date return value is stored in
 * Result. One constructor takes a card group and clears the range, and the other takes a card
 * range and clears the group. So only one source is set after construction, unless the public
 * setters change that.
 */
using System;
using QUARATOR.Business.Card;
using QUARATOR.Common;

namespace QUARATOR.Card.PLSQL.StroredProcedures
{
    [RServiceName("RCARD.GetExperDate", AutoAddErrorParam = false)]
    internal class RGetCardDateOfExpiryService : RExecServiceAdapter
    {
        public RGetCardDateOfExpiryService(ICard card, ICardGroup cardGroup, DateTime startingDate)
        {
            Card = card;
            CardGroup = cardGroup;
            StartingDate = startingDate;
            CardRange = null;
        }

        public RGetCardDateOfExpiryService(ICard card, ICardRange cardRange, DateTime startingDate)
        {
            Card = card;
            CardGroup = null;
            StartingDate = startingDate;
            CardRange = cardRange;
        }

        [RNonServiceProperty]
        public ICard Card { get; set; }

        [RNonServiceProperty]
        public ICardGroup CardGroup { get; set; }

        [RNonServiceProperty]
        public ICardRange CardRange { get; set; }

        [RServiceProperty("dtSTCD")]
        public DateTime StartingDate { get; set; }

        [RServiceProperty("nAGID")]
        public decimal AGID
        {
            // Without a card the agreement ID is sent as -1, and the next property returns 0.
            get { return Card == null ? -1 : Card.Agree.ID; }
        }

        [RServiceProperty("nSPCF")]
        public decimal? SPСF
        {
            get { return Card == null ? (decimal?)0 : Card.SupplmntCardFlag; }
        }

        [RServiceProperty("nEXPM")]
        public decimal? EXPM
        {
            get
            {
                // Precedence is the group's own month, then the range's month, then the month of
                // the group's CardBinRange, else 0. For example, a group with a null ExpiryMonth
                // and a bin range holding 12 yields 12. The range's month is returned without a
                // null check.
                if (CardGroup != null && CardGroup.ExpiryMonth != null)
                    return CardGroup.ExpiryMonth;
                if (CardRange != null)
                    return CardRange.ExpiryMonth;
                if (CardGroup != null && CardGroup.CardBinRange != null)
                    return CardGroup.CardBinRange.ExpiryMonth;
                return 0;
            }
        }

        [RServiceProperty(Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Date)]
        public DateTime Result { get; set; }
    }
}
