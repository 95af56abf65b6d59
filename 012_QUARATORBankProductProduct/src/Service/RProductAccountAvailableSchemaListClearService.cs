/*
 * Holds a product ID, an account type ID and a currency ID for the service
 * PRODUCT.InterestSchema_DeleteList, with AutoAddErrorParam set to true and no output parameter.
 */
using QUARATOR.Common;
using QUARATOR.Data.SQL;
using QUARATOR.Collection;

namespace QUARATOR.BankProduct.Product.Service
{
    [RServiceNameAttribute("PRODUCT.InterestSchema_DeleteList", AutoAddErrorParam = true)]
    class RProductAccountAvailableSchemaListClearService : RExecServiceAdapter
    {
        private decimal nProductID;
      
        [RServicePropertyAttribute("p_nAGRC")]
        public decimal ProductID
        {
            get { return nProductID;  }
            private set { nProductID = value; }
        }

        private decimal? nAccountTypeID;

        [RServicePropertyAttribute("p_nACGN")]
        public decimal? AccountTypeID
        {
            get { return nAccountTypeID; }
            private set { nAccountTypeID = value; }
        }

        private decimal? nAccountCurrencyID;

        [RServicePropertyAttribute("p_nACRC")]
        public decimal? AccountCurrencyID
        {
            get { return nAccountCurrencyID; }
            // Unlike the other two, this setter is public, so the currency can be changed or set
            // to null after construction.
            set { nAccountCurrencyID = value; }
        }

        public RProductAccountAvailableSchemaListClearService(
            decimal p_nProductID,
            decimal p_nCurrencyID,
            decimal p_nAccountTypeID
            )
            : base()
        {
            // The second constructor argument is the currency and the third the account type, the
            // reverse of the property order; swapping them at a call site passes each value under
            // the other parameter.
            this.ProductID = p_nProductID;
            this.AccountCurrencyID = p_nCurrencyID;
            this.AccountTypeID = p_nAccountTypeID;            
        }
    }
}
