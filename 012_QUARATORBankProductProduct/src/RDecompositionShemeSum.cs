/*
 * Describes one persisted row with a document type, a comment and a string ID, each mapped to a
 * stored column through RSavedProperty. Its setters only store the value and raise no change
 * notification, unlike those of ChargeShema.
 */
namespace QUARATOR.BankProduct.Product
{
    using QUARATOR.Common;

    public class RDecompositionShemeSum : RBaseObject
    {
        private decimal _OperationDocumentType;
        private string _Comment;
        private string _StringID;
        public RDecompositionShemeSum()
            : base()
        {
        }

        [RSavedProperty("T65IDTP")]
        public decimal OperationDocumentType
        {
            get { return _OperationDocumentType; }
            set { _OperationDocumentType = value; }
        }
        [RSavedProperty("COMM")]
        public string Comment
        {
            get { return _Comment; }
            set { _Comment = value; }
        }
        [RSavedProperty("T65SMTP")]
        public string StringID
        {
            get { return _StringID; }
            set { _StringID = value; }
        }
    }
}
