/*
 * Declares the TAXACCOUNTING.PersonTaxResident service parameters: the two properties above are
 * mapped to the names PCLID and PDATE, and a numeric return value lands in Result.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Financial.TaxAccounting.Services
{
    [RServiceName("TAXACCOUNTING.PersonTaxResident", AutoAddErrorParam=false)]
    public class ClientTaxStatusAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Идентификатор клиента
        /// </summary>
        [RServiceProperty("PCLID")]
        public decimal ClidId { get; set; }

        /// <summary>
        /// Дата определения налогового статуса клиента
        /// </summary>
        [RServiceProperty("PDATE")]
        public DateTime DateProfit { get; set; }

        /// <summary>
        /// Unlike the inputs, the return value attribute carries no name. Result is a plain
        /// decimal, so it reads 0 until it is set.
        /// </summary>
        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Numeric)]
        public decimal Result { get; set; }
    }
}
