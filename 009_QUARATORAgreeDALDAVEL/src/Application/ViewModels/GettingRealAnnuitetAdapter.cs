/*
 * Wraps the CREDIT.GET_REALANNUITET function with the same shape as the arrear adapter. The
 * agreement id passed to the constructor goes out as P_AGID, and the numeric result lands in
 * RetValue.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    [RServiceName("CREDIT.GET_REALANNUITET",
    ThisOnly = true, AutoAddErrorParam = false)]
    public class GettingRealAnnuitetAdapter : RExecServiceAdapter
    {
        public GettingRealAnnuitetAdapter(decimal agid)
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
