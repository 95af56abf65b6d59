/*
 * Reads one owner's address rows at one cut of history through H_ADRESS.GetAddressList, passing
 * HTID together with the owner's ID and type. RAddressCollection.GetObjectHistoricalCollection
 * installs it as the collection's adapter before calling Load.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Address.Services
{
    [RReadCollection("H_ADRESS.GetAddressList", Method = RReadMethod.Sync)]
    internal class RReadCutOfHistoryAddressCollectionService : RCollectionServiceAdapter
    {
        public RReadCutOfHistoryAddressCollectionService(decimal htid, RObject owner)
        {
            this.HTID = htid;

            this.Owner = owner;
        }

        /// <summary>
        /// Владелец адресов
        /// </summary>
        [RNonServiceProperty]
        public RObject Owner { get; set; }

        /// <summary>
        /// Идентификатор истории
        /// </summary>
        [RServiceProperty("p_nHTID")]
        public decimal HTID { get; set; }

        /// <summary>
        /// Иденификатор владельца
        /// </summary>
        [RServiceProperty("p_nMBID")]
        private decimal MBID
        {
            get
            {
                // Owner must be non-null when the parameters are read, or this throws
                // NullReferenceException.
                return this.Owner.ID;
            }
        }

        /// <summary>
        /// Тип владельца
        /// </summary>
        [RServiceProperty("p_nMBST")]
        private decimal MBST
        {
            get
            {
                // TypeID is cast to decimal for the parameter and also needs a non-null Owner.
                return (decimal)this.Owner.TypeID;
            }
        }

    }
}
