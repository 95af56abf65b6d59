/*
 * Holds AGRC, ACGN and ACRC for the PRODUCT.DeleteAccountProducts service, each bound to the
 * parameter name with the same suffix; all three are inputs and no output parameter is declared.
 */
using QUARATOR.Common;
using QUARATOR.Data.SQL;

namespace QUARATOR.BankProduct.Product
{
    [RServiceNameAttribute("PRODUCT.DeleteAccountProducts", AutoAddErrorParam = false)]
    class DeleteProductAccountsAdapter: RExecServiceAdapter
    {        
        private decimal _AGRC;
        private decimal _ACGN;
        private decimal _ACRC;
        
        public DeleteProductAccountsAdapter(
             decimal agrc,
             decimal acgn,
             decimal acrc
            ) : base()
        {                        
            // The constructor writes the backing fields directly; since the setters do nothing
            // else, this matches assigning through the properties.
            _AGRC = agrc;
            _ACGN = acgn;
            _ACRC = acrc;            
        }

        [RServicePropertyAttribute("p_nAGRC")]
        public decimal AGRC
        {
            get { return _AGRC; }
            set { _AGRC = value; }
        }

        [RServicePropertyAttribute("p_nACGN")]
        public decimal ACGN
        {
            get { return _ACGN; }
            set { _ACGN = value; }
        }

        [RServicePropertyAttribute("p_nACRC")]
        public decimal ACRC
        {
            get { return _ACRC; }
            set { _ACRC = value; }
        }

    }
}
