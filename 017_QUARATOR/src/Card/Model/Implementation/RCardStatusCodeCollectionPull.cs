/*
 * A process-wide status code cache. The first read of AllStatusCodes creates and loads the
 * collection once and keeps it. The two issuer properties filter that cache by StatusFlag and sort
 * by indicator, building a new collection on each read. That new collection holds the same item
 * objects as the cache.
 */
using System.Linq;
using QUARATOR.Business.Card;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Card.Model.Implementation
{
    public class RCardStatusCodeCollectionPull
    {
        private static RCardStatusCodeCollection allStatusCodes;
        public static RCardStatusCodeCollection AllStatusCodes
        {
            get
            {
                if (allStatusCodes == null)
                {
                    allStatusCodes = new RCardStatusCodeCollection();
                    allStatusCodes.Load();
                }
                return allStatusCodes;
            }
        }

        public static RCardStatusCodeCollection IssuerAvailableStatusCodes
        {
            get
            {
                // A fresh collection on each access: adding to it or removing from it leaves the
                // cache untouched.
                return new RCardStatusCodeCollection(
                    AllStatusCodes.Where(v => v.StatusFlag == CardStatusFlags.IssuerStatus).OrderBy(v => v.ExceptionIndicator));
            }
        }

        public static RCardStatusCodeCollection AllIssuerAvailableStatusCodes
        {
            get
            {
                // Example: flags IssuerStatus for "B", StatusCodeAvailableForAuthOnly for "A" and
                // none for "C" give B, C above and A, B, C here, since a missing flag reads as
                // IssuerStatus.
                return new RCardStatusCodeCollection(
                    AllStatusCodes.Where(v => v.StatusFlag == CardStatusFlags.IssuerStatus || v.StatusFlag == CardStatusFlags.StatusCodeAvailableForAuthOnly).OrderBy(v => v.ExceptionIndicator));
            }
        }
    }
}
