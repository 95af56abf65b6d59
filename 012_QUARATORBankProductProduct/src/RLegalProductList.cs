/*
 * Collection of RProductBase items read from PRODUCT.GET_LEGALPRODUCTS as a result set, with
 * T31AGRC as its column argument.
 */
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.BankProduct.Product
{
    [RReadCollection("PRODUCT.GET_LEGALPRODUCTS", "T31AGRC", RReadMethod.ResultSet)]
    public class RLegalProductList : RObjectCollection<RProductBase>
    {
        public RLegalProductList()
            : base()
        { }
    }
}
