/*
 * Reads a cursor from JOBUTILS.BackgroundWorker_GetCRS for one id sent as p_nSTID; the constructor
 * sets the id, and the property exposes it read-only.
 */
using QUARATOR.Common;

namespace QUARATOR.Activity.Core.LongProcedure.Internal.Service
{
    [RReadCollection("JOBUTILS.BackgroundWorker_GetCRS", Method = RReadMethod.Cursor)]
    class RBackgroundWorkerLoadService: RCollectionServiceAdapter
    {
        private long m_STID;
        public RBackgroundWorkerLoadService(long stid)
        {
            m_STID = stid;
        }
        [RServiceProperty("p_nSTID")]
        public long STID
        {
            get { return m_STID; }
        }
    }
}
