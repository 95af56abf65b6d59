/*
 * Two calls that switch SQL tracing through SESSION_UTIL. The turn-on call binds a computer name
 * and a user ID as inputs. The turn-off call binds nothing.
 */
using QUARATOR.Common;

namespace QUARATOR.SQL.Service
{
    [RServiceName("SESSION_UTIL.TurnOnSQLTrace", AutoAddErrorParam = false)]
    internal class RTurnOnSQLTraceService : RExecServiceAdapter
    {

        private string m_sComputerName;
        private decimal m_nEMID;


        public RTurnOnSQLTraceService(string computerName, decimal userID)
        {
            m_sComputerName = computerName;
            m_nEMID = userID;
        }

        [RServiceProperty("p_sComputerName")]
        public string ComputerName { get { return m_sComputerName; } }

        /// <summary>
        /// Private, yet it carries RServiceProperty like the public ComputerName. It is mapped to
        /// p_nEMID but cannot be read from outside the class.
        /// </summary>
        [RServiceProperty("p_nEMID")]
        private decimal UserID { get { return m_nEMID; } }

    }

    [RServiceName("SESSION_UTIL.TurnOffSQLTrace", AutoAddErrorParam = false)]
    internal class RTurnOffSQLTraceService : RExecServiceAdapter
    {
        public RTurnOffSQLTraceService()
        {
        }
    }
}
