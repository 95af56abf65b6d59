using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// сервис установки признака запуска обработчика ошибок выполнения операции
    /// </summary>
    [RServiceName("RMON.SetOperationErrorHandlerFlag", AutoAddErrorParam = false)]
    class RSetOperationErrorHandlerFlagService : RExecServiceAdapter
    {
        /// <summary>
        /// код операции
        /// </summary>
        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public long OperationID
        {
            get;
            set;
        }
    }
}
