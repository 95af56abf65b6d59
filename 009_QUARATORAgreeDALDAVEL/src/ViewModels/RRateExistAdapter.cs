/*
 * Wraps the Percent.SHEMA_IS_USED service. The schema code INSC and the date INDT are sent as
 * parameters of the same names, and the call's numeric return value is read back into Exist for
 * the caller to inspect.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    [RServiceName("Percent.SHEMA_IS_USED", AutoAddErrorParam = false)]
    internal class RRateExistAdapter : RExecServiceAdapter
    {
        public RRateExistAdapter(decimal insc, DateTime indt)
        {
            INSC = insc;
            INDT = indt;
        }

        [RServicePropertyAttribute("INSC")]
        public decimal INSC { get; set; }

        [RServicePropertyAttribute("INDT")]
        public DateTime INDT { get; set; }

        [RServicePropertyAttribute("exist", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Number)]
        public decimal Exist { get; set; }

    }
}
