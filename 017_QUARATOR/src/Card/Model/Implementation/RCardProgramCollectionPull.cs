/*
 * Process-wide lazy caches of reference data. The first read of AllCardPrograms creates and loads
 * the collection, and every later read returns that same instance. AllPaymentSystem is derived
 * from that cache on first use, one RPaymentSystem per distinct payment system value, and is also
 * kept for all later reads. No code here clears or reloads either cache.
 */
using System.Linq;
using QUARATOR.Business.Card;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    public class RCardProgramCollectionPull
    {
        #region AllCardPrograms
        private static RCardProgrammCollection allCardPrograms;
        public static RCardProgrammCollection AllCardPrograms
        {
            get
            {
                if (allCardPrograms == null)
                {
                    allCardPrograms = new RCardProgrammCollection();
                    // Load runs only when the cache is first created, so every caller shares one
                    // loaded instance.
                    allCardPrograms.Load();
                }
                return allCardPrograms;
            }
        }

        private static RPaymentSystemCollection allPaymentSystem;
        public static RPaymentSystemCollection AllPaymentSystem
        {
            get
            {
                if (allPaymentSystem == null)
                {
                    // Programs flagged "B", "A", "B" give ["A", "B"]: duplicates collapse and the
                    // result is sorted, so each payment system appears once and in order.
                    var list = AllCardPrograms.Select(p => p.PaymentSystem).Distinct().OrderBy(o => o).ToList();
                    allPaymentSystem = new RPaymentSystemCollection();
                    foreach (var item in list)
                    {
                        allPaymentSystem.Add(new RPaymentSystem(item));
                    }
                }
                return allPaymentSystem;
            }
        }
        #endregion AllCardPrograms
    }
}
