/*
 * Wraps the PRODUCT.UniquNameProduct service. The constructor's name goes in as p_sName, and
 * Exists is bound to the p_nExists output as a double. The adapter only stores the values; what
 * Exists holds comes from the service, and it reads zero before the call.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.BankProduct.Product
{
    [RServiceName("PRODUCT.UniquNameProduct", AutoAddErrorParam = false)]
    internal class UniquNameProductAdapter : RExecServiceAdapter
    {
        private string _Name;
        private decimal _Exists;

        public UniquNameProductAdapter(string name )        
        {
            Name = name;
        }

        [RServiceProperty("p_sName")]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        [RServiceProperty("p_nExists", OutDbType = DbParameterType.Double,
            Direction = ParameterDirection.Output)]
        public decimal Exists
        {
            get
            {
                return _Exists;
            }
            set
            {
                _Exists = value;
            }
        }
    }
}
