/*
 * Declares the TAXACCOUNTING.PersonTaxRateCrs service with inputs PROFIT_CODE, RESIDENT and PDATE
 * and a numeric return value in Result.
 */
using QUARATOR.Common;
using System.Data;
namespace QUARATOR.Financial.TaxAccounting.Services
{
    [RServiceName("TAXACCOUNTING.PersonTaxRateCrs", AutoAddErrorParam=true)]
    public class ProfitTaxRateAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Only Result carries an RServiceProperty attribute here, and AutoAddErrorParam is true,
        /// unlike the other adapters in these files.
        /// </summary>
        public string PROFIT_CODE { get; set; }

        public int RESIDENT { get; set; }

        public System.DateTime PDATE { get; set; }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Numeric)]
        public decimal Result { get; set; }
    }
}
