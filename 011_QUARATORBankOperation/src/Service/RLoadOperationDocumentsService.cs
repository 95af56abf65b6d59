/*
 * Describes a stored-procedure collection read of operation documents for one operation ID, passed
 * as p_nOPID. It uses the same N02SEID column ID as the single-document read, so both reads key
 * their rows alike. The ID is fixed by the constructor.
 */
using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;

namespace QUARATOR.BankOperation.Service
{
	[RReadCollection("OPERDOC.GetOperationDocuments", ColID = "N02SEID", Method = RReadMethod.StoredProcedure)]
    internal class RLoadOperationDocumentsService : RCollectionServiceAdapter
    {
        #region Members
        private decimal m_OperationID = 0;
        #endregion

        #region Constructor

        public RLoadOperationDocumentsService(decimal operationID)
            : base()
        {
            m_OperationID = operationID;
        }

        #endregion

        #region RBaseExecService Members

        [RServiceProperty("p_nOPID")]
        public decimal OperationID
        {
            get { return m_OperationID; }
        }

        #endregion
    }
}
