/*
 * Wraps a call to the TRANZ_PROCESS.ChangeProcStateDetPos database service, passing a position id,
 * an operation id and a mode as input parameters. The RServiceProperty attributes map each
 * property to its parameter.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Card.DALDAVEL.Application.ViewModels
{
    using QUARATOR.Common;
    using System.Data;

    [RServiceName("TRANZ_PROCESS.ChangeProcStateDetPos", AutoAddErrorParam = false, ThisOnly = true)]
    internal class ChangeProcStateDetPosAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// The list view model builds one instance with dpid 0 and overwrites dpid before each
        /// Execute.
        /// </summary>
        internal ChangeProcStateDetPosAdapter(decimal dpid, decimal opid, int mode)
        {
            this.dpid = dpid;
            this.mode = mode;
            this.opid = opid;
        }

        [RServiceProperty("P_DPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        internal decimal dpid { get; set; }

        [RServiceProperty("P_OPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        internal decimal opid { get; set; }

        /// <summary>
        /// The list view model passes 1 to assign a position to processing and 0 to remove it.
        /// </summary>
        [RServiceProperty("P_MODE", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
        internal int mode { get; set; }
    }
}
