/*
 * Wraps a call to the CREDIT.GET_ARREAR database function. The constructor fills the single input
 * P_AGID, and the function's numeric result is mapped to RetValue.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    [RServiceName("CREDIT.GET_ARREAR",
    ThisOnly = true, AutoAddErrorParam = false)]
    public class GetArrearAdapter : RExecServiceAdapter
    {
        public GetArrearAdapter(decimal agid)
        {
            IdAgreement = agid;
        }

        [RServiceProperty("P_AGID")]
        public decimal IdAgreement { get; set; }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue,
        OutDbType = DbParameterType.Number)]
        public decimal RetValue { get; set; }
    }
}
