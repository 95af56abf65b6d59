/*
 * Wraps the PRODUCT.COUNTOPENCONTRACTS service as a set of parameters. The constructor stores the
 * given agrc, which goes in as p_nAGRC. Count is bound to the p_nCOUNT output as a double, so it
 * holds a result only after the service has run and reads zero until then.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.BankProduct.Product
{
    [RServiceName("PRODUCT.COUNTOPENCONTRACTS", AutoAddErrorParam = false)]
    class CountOpenContractsAdapter : RExecServiceAdapter
    {
        private decimal _AGRC;
        private decimal _Count;
        
        public CountOpenContractsAdapter(decimal agrc)
        {
            AGRC = agrc;
        }

        [RServiceProperty("p_nAGRC")]
        public decimal AGRC
        {
            get
            {
                return _AGRC;
            }
            set
            {
                _AGRC = value;
            }
        }

        [RServiceProperty("p_nCOUNT", OutDbType = DbParameterType.Double,
            Direction = ParameterDirection.Output)]
        public decimal Count
        {
            get
            {
                return _Count;
            }
            set
            {
                _Count = value;
            }
        }
    }
}
