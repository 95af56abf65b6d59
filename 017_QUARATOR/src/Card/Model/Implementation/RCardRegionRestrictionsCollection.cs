/*
 * Region restrictions held per acquirer network type. FindByAquirerNet looks up an entry by
 * network type, and CopyTo uses that lookup to push this collection's permission flags onto the
 * matching entries of another collection.
 */
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.Card;
using QUARATOR.Common;

namespace QUARATOR.Card.Model.Implementation
{
    [RReadCollectionAttribute("EMPTY", Common.RReadMethod.ByConnection)]
    public class RCardRegionRestrictionsCollection : RBaseObjectCollection<ICardRegionRestrictions>, ICardRegionRestrictionsCollection
    {
        public RCardRegionRestrictionsCollection()
            : base()
        {
        }
        public RCardRegionRestrictionsCollection(IEnumerable<ICardRegionRestrictions> coll)
            : base(coll)
        {
        }
        public ICardRegionRestrictions FindByAquirerNet(CardOnlineAquirerNetTypes netType)
        {
            // Returns the first entry with that network type, or null when none matches; any later
            // entries with the same type are ignored.
            return this.Where(p => p.AquirerNet == netType).FirstOrDefault();
        }

        /// <summary>
        /// The destination must already hold an RCardRegionRestrictions for every network type
        /// found here, because the lookup result is cast with as and used at once; entries that
        /// exist only in the destination stay unchanged.
        /// </summary>
        public void CopyTo(RCardRegionRestrictionsCollection destination)
        {
            foreach (var item in this)
            {
                RCardRegionRestrictions mo = destination.FindByAquirerNet(item.AquirerNet) as RCardRegionRestrictions;
                mo.PermitAlienCurrency = item.PermitAlienCurrency;
                mo.PermitCardCurrency = item.PermitCardCurrency;
                mo.PermitCountryCurrency = item.PermitCountryCurrency;
            }
        }
    }
}
