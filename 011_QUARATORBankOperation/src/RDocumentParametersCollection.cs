/*
 * Collection of RBankOperationParameter items for one operation document. How it is read is
 * declared by the RReadCollection attribute, and DocumentID is bound to the service parameter
 * p_documentId through RServiceProperty.
 */
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;
namespace QUARATOR.BankOperation
{
    [RReadCollection("RMON.GetOperationDocumentParameters", ColID = "p_nSEID", ThisOnly = true)]
    public class RDocumentParametersCollection : RBaseObjectCollection<RBankOperationParameter>
    {
        #region Fields
        private decimal m_DocumentID;
        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public RDocumentParametersCollection()
        {
            // Starts at zero until a caller sets the document to read.
            this.DocumentID = new decimal(0);
        }


        #endregion

        #region Properties

        /// <summary>
        /// operational document ID
        /// </summary>
        [RServiceProperty("p_documentId")]
        public decimal DocumentID
        {
            get { return m_DocumentID; }
            set { m_DocumentID = value; }
        }
        #endregion
    }
}
