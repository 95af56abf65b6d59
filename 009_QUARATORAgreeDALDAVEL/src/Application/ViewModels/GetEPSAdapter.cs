/*
 * Describes a call to CREDIT.GET_EPS that sends three numeric inputs, AGID, MBST and EXCL, and
 * captures the numeric function result in ReturnValue.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    [RServiceName("CREDIT.GET_EPS", 
    ThisOnly = true, AutoAddErrorParam = false)]
    public class GetEPSAdapter : RExecServiceAdapter
    {
        public GetEPSAdapter(decimal agid, decimal mbst, int excl)
        {
            this.agid = agid;
            this.mbst = mbst;
            // The int argument excl is widened to decimal here, because the EXCL property is
            // declared as decimal like the other inputs.
            this.excl = excl;
        }

        [RServiceProperty("AGID")]
        public decimal agid { get; set; }

        [RServiceProperty("MBST")]
        public decimal mbst { get; set; }

        [RServiceProperty("EXCL")]
        public decimal excl { get; set; }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, 
        OutDbType = DbParameterType.Number)]
        public decimal ReturnValue { get; set; }
    }
}
