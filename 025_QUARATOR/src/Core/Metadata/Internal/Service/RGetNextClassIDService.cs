/*
 * Requests a new class ID from TYPE_MANAGER.Class_GetNextID. The constructor fixes the standard
 * flag, and the returned ID is expected in ClassID, which is marked as an output long.
 */
using QUARATOR.Common;
using System.Data;
namespace QUARATOR.Core.Metadata.Internal.Service
{
    [RServiceName("TYPE_MANAGER.Class_GetNextID", AutoAddErrorParam = false)]
    internal class RGetNextClassIDService : RExecServiceAdapter
    {
        public RGetNextClassIDService(bool standard)
        {
            // true becomes 1 and false becomes 0 for the numeric p_nStandard value.
            m_nStandard = standard ? 1 : 0;
        }

        // служебные
        private int m_nStandard;
        [RServiceProperty("p_nStandard")]
        public int Standard { get { return m_nStandard; } }

        // выходные параметры
        private long m_nClassID;
        [RServiceProperty("p_nP01TPID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Long)]
        public long ClassID { get { return m_nClassID; } set { m_nClassID = value; } }

    }
}
