/*
 * Carries three decimal values, AGRC, ACGN and ACRC, for the service named
 * PRODUCT.BeforeSaveInterShemaCollection. The constructor fills them through the properties, and
 * each property is tagged with the parameter name it is bound to (p_nAGRC, p_nACGN, p_nACRC). No
 * property here is marked as an output parameter, so every value is an input set at construction.
 */
using QUARATOR.Common;

namespace QUARATOR.BankProduct.Product
{
    [RServiceNameAttribute("PRODUCT.BeforeSaveInterShemaCollection", AutoAddErrorParam = false)]
    class BeforeSaveInterShemaCollectionAdapter : RExecServiceAdapter
    {
        private decimal _AGRC;
        private decimal _ACGN;
        private decimal _ACRC;

        public BeforeSaveInterShemaCollectionAdapter(
             decimal agrc
            ,decimal acgn
            ,decimal acrc
            )
            : base()
        {
            AGRC = agrc;
            ACGN = acgn;
            ACRC = acrc;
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
