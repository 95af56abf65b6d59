/*
 * Compares third-party agreement view models by the ID of the agreement they wrap, so lists of
 * them can be deduplicated.
 */
using System.Collections.Generic;

namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    public class ThirdPartyAgreementViewModelComparer : IEqualityComparer<ThirdPartyAgreementViewModel>
    {
        public bool Equals(ThirdPartyAgreementViewModel x, ThirdPartyAgreementViewModel y)
        {
            // A match needs an agreement on both sides with the same ID.
            if (null != x.ThirdPartyAgreement && null != y.ThirdPartyAgreement)
            {
                return x.ThirdPartyAgreement.ID == y.ThirdPartyAgreement.ID;
            }
            return false;
        }

        public int GetHashCode(ThirdPartyAgreementViewModel obj)
        {
            // Entries without an agreement all hash to zero; Equals still keeps them distinct.
            if (null == obj.ThirdPartyAgreement)
            {
                return 0;
            }
            return obj.ThirdPartyAgreement.ID.GetHashCode();
        }
    }
}
