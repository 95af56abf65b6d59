/*
 * Declares a call to EVENT.CheckQueueListenerNeeding with no inputs. The attribute maps the
 * routine's Int32 return value onto Result, which has a private setter and is filled only when the
 * service runs.
 */
using System.Data;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Core;

namespace QUARATOR.Core.Event.Service
{
    [RServiceName("EVENT.CheckQueueListenerNeeding", AutoAddErrorParam = false)]
    internal class CheckQueueListenerNeedingService : RExecServiceAdapter
    {
        public CheckQueueListenerNeedingService()
        {
        }

        /// <summary>
        /// Требуется ли запуск Listener'а очередей
        /// </summary>
        [RServiceProperty("nResult", Direction=ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int32)]
        public int Result { get; private set; }
    }
}
