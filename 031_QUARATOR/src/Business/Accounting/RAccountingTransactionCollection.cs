using QUARATOR.Common;

namespace QUARATOR.Business.Accounting
{
    /// <summary>
    /// Проводки, сформированные по одному операционному документу (OperationDocumentID).
    /// </summary>
    [RReadCollection("FF.GetUchDocsBySourceDoc")]
    public class RAccountingTransactionCollection : RBaseObjectCollection<RAccountingTransaction>
    {
        /// <summary>
        /// Идентификатор операционного документа
        /// </summary>
        [RServiceProperty("p_nSEID")]
        public decimal OperationDocumentID { get; set; }
    }
}
