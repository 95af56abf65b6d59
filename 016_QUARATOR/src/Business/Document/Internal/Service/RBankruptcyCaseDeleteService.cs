using QUARATOR.Common;

namespace QUARATOR.Business.Document.Internal.Service
{
    /// <summary>
    /// Deletes a bankruptcy case document by its ID; the insert and update services send the same
    /// ID with the document's fields.
    /// </summary>
    [RServiceName("ARREST.Bankruptcy_Delete", AutoAddErrorParam = true)]
    internal class RBankruptcyCaseDeleteService : RExecServiceAdapter
    {
        public RBankruptcyCaseDeleteService(decimal documentID)
        {
            DocumentID = documentID;
        }

        [RServiceProperty("p_nDocumentID")]
        public decimal DocumentID { get; private set; }
    }
}
