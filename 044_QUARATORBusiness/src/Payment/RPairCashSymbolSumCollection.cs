/*
 * Holds pair cash-symbol sums read through the procedure named in the attribute and tracks one
 * total Sum for them. Load passes the collection's Owner to each loaded item. Save stamps new
 * items with the owner's ID and the collection currency before the base save.
 */
using QUARATOR.Common;
using QUARATOR.Business.Money;


namespace QUARATOR.Business.Payment
{
    [RReadCollection("CASH_SYMBOL_SUM_PAIR.PairSymbolSumList_Get", ColID = "N65OBID")]
    public class RPairCashSymbolSumCollection : RObjectCollection<RPairCashSymbolSum>
    {
        private decimal? _seid = null;
        private RSum _sum = new RSum();

        public RPairCashSymbolSumCollection() { }

        public RPairCashSymbolSumCollection(RObject Owner)
        {
            this.Owner = Owner;
        }

        public RSum Sum
        { 
            set { _sum = value; }
            get { return _sum; }
        }

        public decimal? Amount
        {
            set { Sum.Amount = value; }
            get 
            {
                // Each read resets Sum.Amount and re-adds the items not marked deleted, so a value
                // set earlier is replaced. For example, items of 10 and 5 with the 5 deleted give
                // 10.
                Sum.Amount =  0;
                foreach (RPairCashSymbolSum webFee in this)
                {
                    if (webFee.Deleted == false)
                    {
                        Sum.Amount += webFee.Sum.Amount;
                    }
                }
                return Sum.Amount;
            }
        }


        public RObject Owner { set; get; }

        [RServiceProperty("p_nSEID")]
        public decimal? SEID
        {
            set { _seid = value; }
            get
            {
                // The owner's ID is cached on the first read while no value is set, so a later
                // change of Owner leaves it unchanged.
                if (! _seid.HasValue == true) {
                    if (Owner != null)
                    {
                        _seid = Owner.ID;
                    }
                }
                return _seid;

            }
        }

        public override void Load()
        {
            base.Load();
            foreach (RPairCashSymbolSum item in this)
            {
                item.Owner = Owner;
            }
        }

        public override void Save(IRSaveProvider provider)
        {
            foreach (RPairCashSymbolSum pairSymbolSum in this)
            {
                if (pairSymbolSum.New == true)
                {
                    // Only new items are stamped. Owner must be set here, since its ID is read
                    // directly.
                    pairSymbolSum.SEID = Owner.ID;
                    pairSymbolSum.Sum.Currency = Sum.Currency;
                }
            }

            base.Save(provider);
        }

    }
}
