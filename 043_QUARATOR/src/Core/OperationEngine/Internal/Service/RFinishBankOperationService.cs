using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// завершение выполнения операции
    /// </summary>
    [RServiceName("RMON.FinishOperation2", AutoAddErrorParam = true)]
    class RFinishBankOperationService : RExecServiceAdapter
    {
        /// <summary>
        /// код операции
        /// </summary>
        [RServiceProperty("p_nOPID")]
        public long OperationID
        {
            get;
            set;
        }
    }
}
