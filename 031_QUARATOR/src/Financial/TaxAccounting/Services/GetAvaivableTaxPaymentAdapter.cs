/*
 * Declares the TAXACCOUNTING.GetAvaivableTaxPayment service parameters: three decimals and a
 * string under names identical to their properties, plus a numeric return value in Result.
 */
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Financial.TaxAccounting.Services
{
    [RServiceName("TAXACCOUNTING.GetAvaivableTaxPayment", AutoAddErrorParam=false)]
    public class GetAvaivableTaxPaymentAdapter : RExecServiceAdapter
    {
        [RServiceProperty("CLID")]
        public decimal CLID { get; set; }

        [RServiceProperty("JPID")]
        public decimal JPID { get; set; }

        /// <summary>
        /// DNPD is a decimal here, while YearCollection reads a column of the same name and
        /// converts it to a 16-bit integer.
        /// </summary>
        [RServiceProperty("DNPD")]
        public decimal DNPD { get; set; }

        [RServiceProperty("TAXCODE")]
        public string TAXCODE { get; set; }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Numeric)]
        public decimal Result { get; set; }
    }
}
