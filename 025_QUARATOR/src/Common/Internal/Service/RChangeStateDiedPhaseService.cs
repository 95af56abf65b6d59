/*
 * Declares the parameters of the RMON.ChangeStateDiedPhase2 service call on RExecServiceAdapter:
 * an operation ID, a PHID, a new state and an error text, each bound to its parameter name.
 */
namespace QUARATOR.Common.Internal.Service
{
    [RServiceName("RMON.ChangeStateDiedPhase2", AutoAddErrorParam = true)]
    internal class RChangeStateDiedPhaseService : RExecServiceAdapter
    {
        [RServiceProperty("p_nOPID")]
        public long OperationID { get; set; }

        [RServiceProperty("p_nPHID")]
        public long PHID { get; set; }

        [RServiceProperty("p_nNewSTAT")]
        public int State { get; set; }

        [RServiceProperty("p_sError")]
        public string Error { get; set; }
    }
}
