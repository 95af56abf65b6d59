/*
 * Treats third-party view models as equal when their clients share both ID and type ID.
 */
using System.Collections.Generic;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    public class ThirdPartyViewModelComparer : IEqualityComparer<ThirdPartyViewModel>
    {
        public bool Equals(ThirdPartyViewModel x, ThirdPartyViewModel y)
        {
            if (null != x.ThirdParty && null != y.ThirdParty)
            {
                // The ID alone is not enough, since two clients of different types can share an
                // ID.
                return x.ThirdParty.ID == y.ThirdParty.ID && x.ThirdParty.TypeID == y.ThirdParty.TypeID;
            }
            return false;
        }

        public int GetHashCode(ThirdPartyViewModel obj)
        {
            // Entries with no third party all hash to zero.
            if (null == obj.ThirdParty)
            {
                return 0;
            }
            // Hashing only the ID still agrees with Equals, because equal items always have the
            // same ID.
            return obj.ThirdParty.ID.GetHashCode();
        }
    }
}
