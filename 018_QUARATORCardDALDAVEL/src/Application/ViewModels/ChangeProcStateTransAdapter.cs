/*
 * Wraps a call to the TRANZ_PROCESS.ChangeProcStateTrans service, whose attributes bind the three
 * input properties to P_STRF, P_OPID and P_MODE; the constructor fills them and running the call
 * is left to the RExecServiceAdapter base.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    [RServiceName("TRANZ_PROCESS.ChangeProcStateTrans", AutoAddErrorParam = false, ThisOnly = true)]
    class ChangeProcStateTransAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// This is the only constructor, so all three inputs are given here, and being internal it
        /// can only be built inside this assembly.
        /// </summary>
        internal ChangeProcStateTransAdapter(decimal strf, decimal opid, int mode)
        {
            this.strf = strf;
            this.mode = mode;
            this.opid = opid;
        }

        [RServiceProperty("P_STRF", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        internal decimal strf { get; set; }

        [RServiceProperty("P_OPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        internal decimal opid { get; set; }

        [RServiceProperty("P_MODE", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Char)]
        internal int mode { get; set; }
    }
}
