/*
 * Reads RDecompositionShemeSum rows through the named read collection and passes DocumentType as
 * the p_IDTP service parameter. The parameterless constructor leaves DocumentType at 0 until it is
 * set.
 */
namespace QUARATOR.BankProduct.Product
{
    using QUARATOR.Common;

    [RReadCollection("PRODUCT.GET_T65_CRS", ThisOnly = true)]
    public class RDecompositionShemeSumCollection : RBaseObjectCollection<RDecompositionShemeSum>
    {
        public RDecompositionShemeSumCollection(decimal DocumentType)
        {
            _DocumentType = DocumentType;
        }
        public RDecompositionShemeSumCollection()
        {
        }
        private decimal _DocumentType;

        [RServiceProperty("p_IDTP")]
        public decimal DocumentType
        {
            get { return _DocumentType; }
            set { _DocumentType = value; }
        }
    }
}
