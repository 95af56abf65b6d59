/*
 * Wraps the NORMARATES.GETRATE service, with an error parameter added automatically. The
 * constructor fills the rate type and operation date, which are sent as PID and DACT. Rate is
 * bound to the nRATE output parameter.
 */
using QUARATOR.Common;
using System.Data;
using QUARATOR;
using System;

namespace QUARATOR.Financial.NormativeRates.Services
{
    [RServiceName("NORMARATES.GETRATE", AutoAddErrorParam = true)]
    public class RGetNormativRate : RExecServiceAdapter
    {
        public RGetNormativRate(decimal rateType, DateTime operDate)
            : base()
        {
            RateType = rateType;
            OperDate = operDate;
        }

        [RServiceProperty("PID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal RateType { get; set; }
        [RServiceProperty("DACT", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Date)]
        public DateTime OperDate { get; set; }
        [RServiceProperty("nRATE", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal Rate { get; set; }
    }
}
