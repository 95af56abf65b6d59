/*
 * Builds the call to JOBUTILS.BackgroundWorker_Start. The constructor turns a procedure name and
 * an optional parameter string into an anonymous PL/SQL block, which is sent with the unique name,
 * OPID and flags. The background process id comes back through the Stidd output.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Activity.Core.LongProcedure.Internal.Service
{
    [RServiceName("JOBUTILS.BackgroundWorker_Start", AutoAddErrorParam = false)]
    class LongProcedureStart: LongProcedureBase
    {
        private string m_UniqueName;

        public LongProcedureStart(string procName, string parameterString, string uniqueName, decimal opid,
            decimal stidd, int flags)
        {
            string sp = string.Empty;
            ParameterString = parameterString;
            // With no parameter string, the procedure is called without arguments and "." is sent
            // as the parameter. Otherwise ":1" is appended as a bind placeholder, so "PKG.RUN"
            // with "a=1" gives "BEGIN PKG.RUN(:1); END;".
            if (string.IsNullOrEmpty(ParameterString))
            {
                sp = procName;
                ParameterString = ".";
            }
            else
                sp = procName + "(:1)";
            Stmtt = string.Format("BEGIN {0}; END;", sp);
            UniqueName = uniqueName;
            OPID = opid;
            Stidd = stidd;
            Flags = flags;
            // Every start made through this constructor sends a waiting time of 0.
            Timeout = 0;
        }
        /// <summary>
        /// Output direction: this property receives the id of the started process.
        /// </summary>
        [RServiceProperty("p_nBackgroundProcId", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Int64)]
        public decimal Stidd { get; set; }
        [RServiceProperty("p_sBackgroundProc")]
        public string Stmtt { get; set; }
        [RServiceProperty("p_sProcUniqueName")]
        public string UniqueName
        {
            get { return m_UniqueName; }
            set { m_UniqueName = value; }
        }
        [RServiceProperty("p_nOPID")]
        
        public decimal OPID { get; set; }
        [RServiceProperty("p_sProcParameter")]
        public string ParameterString { get; set; }
        [RServiceProperty("p_nFlag")]
        public int Flags { get; set; }
        [RServiceProperty("p_nWaitingTime")]
        public int Timeout { get; set; }
    }
}
