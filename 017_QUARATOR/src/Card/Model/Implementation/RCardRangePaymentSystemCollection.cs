/*
 * Payment system links of one card range, read through RCARD_NET.CardRange_GetB63 with the range's
 * ID passed as p_nIBRC.
 */
using System.Linq;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    [RReadCollection("RCARD_NET.CardRange_GetB63", Method = RReadMethod.Client)]
    internal class RCardRangePaymentSystemCollection :
        RBaseObjectCollection<RCardRangePaymentSystem> 
    {

        public RCardRangePaymentSystemCollection(RCardRange cardRange):base()
        {
            this.CardRange = cardRange;
        }

        [RNonServiceProperty]
        public RCardRange CardRange { get; set; }

        [RServiceProperty("p_nIBRC")]
        private decimal IBRC
        {
            get
            {
                return this.CardRange.ID;
            }
        }


        public RCardRangePaymentSystem GetByID(string psfl)
        {
            // Returns null when no link matches. The == comparison is exact and case-sensitive.
            return this.Where(p => p.ID == psfl).FirstOrDefault();
        }


        /// <summary>
        /// Flags every element as deleted, then saves the collection through the given provider.
        /// </summary>
        public override void Delete(IRSaveProvider provider)
        {
            foreach (var elem in this)
            {
                elem.Deleted = true;
            }
            this.Save(provider);
        }

    }
}
