/*
 * Describes a stored-procedure collection read of one operation document by its ID, passed as
 * p_nSEID. The attribute names N02SEID as the column ID for the returned rows. The ID is fixed by
 * the constructor and has no setter.
 */
using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;

namespace QUARATOR.BankOperation.Service
{
	[RReadCollection("OPERDOC.GetOperationDocument_CRS", ColID = "N02SEID", Method = RReadMethod.StoredProcedure)]
    internal class RLoadOperationDocumentService : RCollectionServiceAdapter
    {
        #region Members
        private decimal m_SEID = 0;
        #endregion

        #region Constructor

        public RLoadOperationDocumentService(decimal operationDocumentID)
            : base()
        {
            m_SEID = operationDocumentID;
        }

        #endregion

        #region RBaseExecService Members

        [RServiceProperty("p_nSEID")]
        public decimal OperationDocumentID
        {
            get { return m_SEID; }
        }

        #endregion
    }
}
