using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// Удаление операции
    /// </summary>
    [RServiceName("RMON.ClearOperation2", AutoAddErrorParam = true)]
    class RDeleteBankOperationService : RExecServiceAdapter
    {
        /// <summary>
        /// ID операции
        /// </summary>
        [RServiceProperty("p_nOPID")]
        public long OperationID
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Удаление дочерней операции
    /// </summary>
    [RServiceName("RMON.DeleteOperation2", AutoAddErrorParam = true)]
    class RDeleteChildBankOperationService : RExecServiceAdapter
    {
        /// <summary>
        /// ID операции
        /// </summary>
        [RServiceProperty("p_nOPID")]
        public long OperationID
        {
            get;
            set;
        }
    }
}
