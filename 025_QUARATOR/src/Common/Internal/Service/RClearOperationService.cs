/*
 * Declares the RMON.ClearOperation2 service call, whose only parameter is the operation ID.
 */
namespace QUARATOR.Common.Internal.Service
{
    [RServiceName("RMON.ClearOperation2", AutoAddErrorParam = true)]
    internal class RClearOperationService : RExecServiceAdapter
    {
        [RServiceProperty("p_nOPID")]
        public long OperationID { get; set; }
    }
}
