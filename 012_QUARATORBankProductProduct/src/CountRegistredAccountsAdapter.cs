/*
 * Holds the two inputs AGRC and ACGN for the PRODUCT.CountRegistredAccounts service, plus a Count
 * property tagged as a Numeric output parameter named p_nCOUNT.
 */
using QUARATOR.Common;
using QUARATOR.Data.SQL;
using System.Data;

namespace QUARATOR.BankProduct.Product
{
    [RServiceNameAttribute("PRODUCT.CountRegistredAccounts", AutoAddErrorParam = false)]
    class CountRegistredAccountsAdapter : RExecServiceAdapter
    {
        private decimal _AGRC;
        private decimal _ACGN;
        /// <summary>
        /// Stays at decimal's default 0 until something writes Count; the constructor never sets
        /// it.
        /// </summary>
        private decimal _Count;

        public CountRegistredAccountsAdapter(
             decimal agrc,
             decimal acgn
            )
            : base()
        {
            _AGRC = agrc;
            _ACGN = acgn;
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

        /// <summary>
        /// ParameterDirection.Output marks p_nCOUNT as a value produced by the service rather than
        /// supplied by the caller.
        /// </summary>
        [RServicePropertyAttribute("p_nCOUNT", OutDbType = DbParameterType.Numeric, Direction = System.Data.ParameterDirection.Output)]
        public decimal Count
        {
            get { return _Count; }
            set { _Count = value; }
        }

    }
}
