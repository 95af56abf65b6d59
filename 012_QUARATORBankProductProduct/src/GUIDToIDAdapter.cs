/*
 * Wraps the PRODUCT.GUIDToIDProduct service. The constructor takes a GUID string that goes in as
 * p_sGUID, and the service fills two decimals, AGRC and MBST, through output parameters. No
 * property here does any work beyond storing its value; the attributes alone decide how each one
 * is bound.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.BankProduct.Product
{
    [RServiceName("PRODUCT.GUIDToIDProduct", AutoAddErrorParam = false)]
    internal class GUIDToIDAdapter : RExecServiceAdapter
    {
        private string _GUID;
        private decimal _AGRC;
        private decimal _MBST;

        public GUIDToIDAdapter(string guid)
        {
            GUID = guid;
        }

        [RServiceProperty("p_sGUID")]
        public string GUID
        {
            get
            {
                return this._GUID;
            }
            set
            {
                this._GUID = value;
            }
        }

        /// <summary>
        /// Both outputs are declared as doubles on the database side and land in decimal
        /// properties; they read zero until the call has filled them.
        /// </summary>
        [RServiceProperty("p_nAGRC", OutDbType = DbParameterType.Double,
            Direction = ParameterDirection.Output)]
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

        [RServiceProperty("p_nMBST", OutDbType = DbParameterType.Double,
            Direction = ParameterDirection.Output)]
        public decimal MBST
        {
            get
            {
                return _MBST;
            }
            set
            {
                _MBST = value;
            }
        }
    }
}
