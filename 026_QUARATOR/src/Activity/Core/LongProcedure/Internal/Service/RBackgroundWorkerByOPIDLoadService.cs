/*
 * Reads, as a cursor from JOBUTILS.BackgroundWorker_GetInfoList, the background workers of one
 * operation; the id is fixed at construction and sent as p_nOPID.
 */
using QUARATOR.Common;

namespace QUARATOR.Activity.Core.LongProcedure.Internal.Service
{
    [RReadCollection("JOBUTILS.BackgroundWorker_GetInfoList", Method = RReadMethod.Cursor)]
    class RBackgroundWorkerByOPIDLoadService : RCollectionServiceAdapter
    {
        private long m_OperationID;
        public RBackgroundWorkerByOPIDLoadService(long operationID)
        {
            m_OperationID = operationID;
        }
        [RServiceProperty("p_nOPID")]
        public long OperationID
        {
            get { return m_OperationID; }
        }
    }
}
