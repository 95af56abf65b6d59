/*
 * Reads one owner's contacts as of a history cut, passing the cut ID along with the owner's ID and
 * type. RContactInfoCollection.GetObjectHistoricalCollection installs it as the collection's
 * adapter.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Address.Services
{
    [RReadCollection("H_CONTACT.ContactInfo_GetListCRS", Method = RReadMethod.Oracle)]
    internal class RReadCutOfHistoryContactCollectionService : RCollectionServiceAdapter
    {
        public RReadCutOfHistoryContactCollectionService(decimal htid, RObject owner)
        {
            HTID = htid;
            Owner = owner;
        }

        [RNonServiceProperty]
        public RObject Owner
        {
            get;
            set;
        }

        [RServiceProperty("p_nHTID")]
        public decimal HTID
        {
            get;
            set;
        }

        /// <summary>
        /// Fixed at 0, so history reads never ask for placeholder rows, whatever the target
        /// collection's AddEmptyRows.
        /// </summary>
        [RServiceProperty("p_bNeedEmptyRows")]
        private decimal AddEmptyRows
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Needs a non-null Owner, as MBST does.
        /// </summary>
        [RServiceProperty("p_nMBID")]
        private decimal MBID
        {
            get { return Owner.ID; }
        }

        [RServiceProperty("p_nMBST")]
        private decimal MBST
        {
            get { return (decimal)Owner.TypeID; }
        }
    }
}
