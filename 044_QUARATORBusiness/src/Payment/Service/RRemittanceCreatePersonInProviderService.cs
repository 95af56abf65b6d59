using System;
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Remittance in provider create person request and retrieve message
    /// </summary>
    [RServiceName("UNISTREAM_ONLINE.CreateClientService", AutoAddErrorParam = true)]
    internal class RRemittanceCreatePersonInProviderService : RExecServiceAdapter
    {
        #region Private members
        /// <summary>
        /// AutoAddErrorParam is on for this service, so errors are handled outside these
        /// properties.
        /// </summary>
        private IUser user = null;
        private decimal cutOfHistoryID = 0;
        private RHistoricalClientIdentDoc clientDocument = null;
        private string externalClientID = null;
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="user">Client (specified or unspecified)</param>
        /// <param name="cutOfHistoryID">ID of cut-off client history record where modification is detected (0 if TRAN_ADD)</param>
        public RRemittanceCreatePersonInProviderService(IUser user, decimal cutOfHistoryID, RHistoricalClientIdentDoc clientDocument)
        {
            this.User = user;
            this.CutOfHistoryID = cutOfHistoryID;
            this.ClientDocument = clientDocument;
        }

        /// <summary>
        /// Overload for a new client: the history ID is 0 and no document type is sent.
        /// </summary>
        public RRemittanceCreatePersonInProviderService(IUser user) :
            this(user, 0, null)
        {
        }

        /// <summary>
        /// Client (specified or unspecified)
        /// </summary>
        [RNonServiceProperty()]
        public IUser User
        {
            get { return user; }
            set { user = value; }
        }

        /// <summary>
        /// Client ID
        /// </summary>
        [RServiceProperty("p_EMID", Direction = ParameterDirection.Input)]
        private decimal? UserID
        {
            get
            {
                // A null user is sent as a null client ID instead of throwing.
                return User == null ? (decimal?)null : User.ID;
            }
        }

        /// <summary>
        /// ID of cut-off client history record where modification is detected (0 if TRAN_ADD)
        /// </summary>
        [RServiceProperty("p_HTID", Direction = ParameterDirection.Input)]
        public decimal CutOfHistoryID
        {
            // Zero is a meaningful value here, not a missing one.
            get { return cutOfHistoryID; }
            set { cutOfHistoryID = value; }
        }

        /// <summary>
        /// Client document information
        /// </summary>
        [RNonServiceProperty]
        public RHistoricalClientIdentDoc ClientDocument
        {
            get { return clientDocument; }
            set { clientDocument = value; }
        }

        /// <summary>
        /// Client document type ID
        /// </summary>
        [RServiceProperty("p_DCTP", Direction = ParameterDirection.Input)]
        private decimal? ClientDocumentType
        {
            get
            {
                decimal? clientDocumentType = null;
                // With no document the type is sent as null; a document whose Type is null throws
                // here.
                if (ClientDocument != null)
                {
                    clientDocumentType = ClientDocument.Type.ID;
                }
                return clientDocumentType;
            }
        }


        /// <summary>
        /// External client ID in intermediary
        /// </summary>
        [RServiceProperty("p_ExternalClientID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NVarChar, Size = 250)]
        public string ExternalClientID
        {
            // Filled by the procedure after the call, up to 250 characters; stays null until then.
            get { return externalClientID; }
            private set { externalClientID = value; }
        }
    }
}
