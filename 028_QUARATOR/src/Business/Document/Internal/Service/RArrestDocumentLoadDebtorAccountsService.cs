/*
 * Describes a collection read named by its class attribute, parameterised by a client ID and
 * client type that the constructor sets.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Document.Internal.Service
{
    [RReadCollection("ARREST.Arrest_GetDebtorAccounts_SRC", Method = RReadMethod.Default)]
    internal class RArrestDocumentLoadDebtorAccountsService : RCollectionServiceAdapter
    {
        public RArrestDocumentLoadDebtorAccountsService(long clientID, long clientTypeID)
        {
            this.ClientID = clientID;
            this.ClientTypeID = clientTypeID;
        }

        /// <summary>
        /// Each attribute tags its property with a parameter name, here p_nClientID and below
        /// p_nClientType.
        /// </summary>
        [RServiceProperty("p_nClientID")]
        public long ClientID { get; set; }

        [RServiceProperty("p_nClientType")]
        public long ClientTypeID { get; set; }
    }
}
