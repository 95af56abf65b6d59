/*
 * Service adapter that reads one typical operation document through the stored procedure named in
 * the attribute. The constructor fixes the ID, which the read-only property passes as the
 * procedure parameter.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Financial.Internal.Service
{
    [RReadCollection("FINANCIALSHEMA.GetTypicalOperDocument", Method = RReadMethod.Proc)]
    class RLoadTypicalOperationDocumentService: RCollectionServiceAdapter
    {
        private decimal m_TypicalOperationDocumentID;
        [RServiceProperty("p_FHTP")]
        public decimal TypicalOperationDocumentID
        {
            get { return m_TypicalOperationDocumentID; }
        }
        public RLoadTypicalOperationDocumentService(decimal typicalOperationDocumentID)
        {
            m_TypicalOperationDocumentID = typicalOperationDocumentID;
        }  
    }
}
