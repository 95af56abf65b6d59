/*
 * Describes a call to AGREE.DetectDateExp that takes an agreement type and a start date and
 * returns a nullable date into DtexMax. The third input, dTYPE, is fixed to 1 by the constructor
 * and can only be changed through its setter afterwards.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Agree.DALDAVEL.Application.ViewModels
{
    [RServiceName("AGREE.DetectDateExp",
    ThisOnly = true, AutoAddErrorParam = false)]
    public class GetDtexMaxAdapter : RExecServiceAdapter
    {
        public GetDtexMaxAdapter(decimal agtp, DateTime dtef)
        {
            Agtp = agtp;
            Dtef = dtef;
            Type = 1;
        }

        [RServiceProperty("nAGTP")]
        public decimal Agtp { get; set; }

        [RServiceProperty("dDTEF")]
        public DateTime Dtef { get; set; }

        [RServiceProperty("dTYPE")]
        public decimal Type { get; set; }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue,
        OutDbType = DbParameterType.Date)]
        public DateTime? DtexMax { get; set; }
    }
}
