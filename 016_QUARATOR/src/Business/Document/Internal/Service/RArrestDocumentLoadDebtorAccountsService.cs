/*
 * Holds the inputs for a collection read of one client's accounts. The constructor sets the client
 * ID and type, which bind to p_nClientID and p_nClientType. RReadCollection names the source and
 * selects the Prepare read method.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Document.Internal.Service
{
    /// <summary>
    /// Сервис загрузки счетов должника в документе Арест
    /// </summary>
    [RReadCollection("ARREST.Arrest_GetDebtorAccounts_SRC", Method = RReadMethod.Prepare)]
    internal class RArrestDocumentLoadDebtorAccountsService : RCollectionServiceAdapter
    {
        public RArrestDocumentLoadDebtorAccountsService(long clientID, long clientTypeID){
            ClientID = clientID;
            ClientTypeID = clientTypeID;
        }

        #region IN

        [RServiceProperty("p_nClientID")]
        public long ClientID { get; set; }

        [RServiceProperty("p_nClientType")]
        public long ClientTypeID { get; set; }

        #endregion
    }
}
