/*
 * Describes a call to CREDIT.GET_PROMIS_PARAMS that sends four numeric inputs and stores the
 * numeric function result in ReturnValue.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    [RServiceName("CREDIT.GET_PROMIS_PARAMS",
    ThisOnly = true, AutoAddErrorParam = false)]
    public class GetPromiseAdapter : RExecServiceAdapter
    {
        public GetPromiseAdapter(decimal agid, decimal agtp, decimal mbst, int incd)
        {
            Agid = agid;
            Agtp = agtp;
            Mbst = mbst;
            // The incd argument arrives as int and is widened to decimal when it is assigned to
            // Incd.
            Incd = incd;
        }

        [RServiceProperty("P_AGID")]
        public decimal Agid { get; set; }

        [RServiceProperty("P_AGTP")]
        public decimal Agtp { get; set; }

        [RServiceProperty("P_MBST")]
        public decimal Mbst { get; set; }

        [RServiceProperty("P_INCD")]
        public decimal Incd { get; set; }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, 
        OutDbType = DbParameterType.Number)]
        public decimal ReturnValue { get; set; }
    }
}
