/*
 * Loads the liability records of one agreement as RAgreeLiability items, storing the agreement ID
 * in AGID before Load runs, and then hands each loaded item the agreement's currency for
 * ThresholdMinSum.
 */
using System.Linq;
using System.Data;
using QUARATOR.Collection;
using QUARATOR.Common;

namespace QUARATOR.Business.Agree
{
    /// <summary>
    /// Коллекция сведений об обязательных платежах кредита
    /// </summary>
    [RReadCollection("agreend.GET_AGREE_LIABILITIES", "N47AGID", RReadMethod.InnerJoin)]
    public class RAgreeLiabilityCollection : RObjectCollection<RAgreeLiability>
    {
        public RAgreeLiabilityCollection(RBaseAgree agree)
            : base()
        {
            AGID = agree.ID;
            Load();
            // ToList forces the deferred Select to run; without it no item would receive the
            // currency.
            this.Select(c =>
            {
                c.ThresholdMinSumCurrency = agree.AgreeCurrency;
                return c;
            }).ToList();
        }

        public RAgreeLiabilityCollection()
            : base()
        { }

        [RServiceProperty("AGID")]
        public decimal AGID
        {
            get;
            private set;
        }

    }
}
