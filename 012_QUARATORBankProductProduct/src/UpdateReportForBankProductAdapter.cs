/*
 * Wraps the PRODUCT.UpdateReport service with three decimal inputs, p_MODE, p_TYPE and p_ID, and
 * no outputs. The constructor sets nothing, so each value stays zero unless the caller assigns it
 * before the service runs. The properties only store what they are given.
 */
using QUARATOR.Common;

namespace QUARATOR.BankProduct.Product
{
    [RServiceName("PRODUCT.UpdateReport", AutoAddErrorParam = false)]
    public class UpdateReportForBankProductAdapter : RExecServiceAdapter
    {
        private decimal _MODE;
        private decimal _TYPE;
        private decimal _ID;

        public UpdateReportForBankProductAdapter()
        {
        }

        [RServiceProperty("p_MODE")]
        public decimal MODE
        {
            get
            {
                return _MODE;
            }
            set
            {
                _MODE = value;
            }
        }

        [RServiceProperty("p_TYPE")]
        public decimal TYPE
        {
            get
            {
                return _TYPE;
            }
            set
            {
                _TYPE = value;
            }
        }

        [RServiceProperty("p_ID")]
        public decimal ID
        {
            get
            {
                return _ID;
            }
            set
            {
                _ID = value;
            }
        }
    }
}
