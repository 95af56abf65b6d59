using QUARATOR.Common;

namespace QUARATOR.Business.Client.Services
{
    /// <summary>
    /// Deletes the client's FATCA document; called when the client is deleted, or when its card is closed unsaved.
    /// </summary>
    [RServiceName("PERSON.Delete_Fatca_Document", AutoAddErrorParam = false)]
    public class ClientFatcaDocumentDeleteService : RExecServiceAdapter
    {
        public ClientFatcaDocumentDeleteService(RBaseClient client)
        {
            Client = client;
        }

        /// <summary>
        /// The client whose document is deleted.
        /// </summary>
        [RNonServiceProperty]
        private RBaseClient Client { get; set; }

        /// <summary>
        /// Client ID.
        /// </summary>
        [RServiceProperty("p_nCLID")]
        private decimal ClientID
        {
            get { return Client.ID; }
        }
    }
}
