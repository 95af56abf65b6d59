/*
 * Generic objects listed by RCARD_NET.CardRanges_AdditionalCPIDList for one card range, keyed by
 * an ID column, with the range's ID passed as p_nIBRC.
 */
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    [RReadCollection("RCARD_NET.CardRanges_AdditionalCPIDList", ColID = "ID", Method = RReadMethod.Client)]
    internal class RRangeAdditionalCPIDCollection : RObjectCollection<RObject>
    {
        public RRangeAdditionalCPIDCollection(RCardRange cardRange): base()
        {
            this.CardRange = cardRange;
        }

        public RCardRange CardRange { get; set; }

        [RServiceProperty("p_nIBRC")]
        private decimal IBRC
        {
            get
            {
                return this.CardRange.ID;
            }
        }
    }
}
