/*
 * Starts a background worker through JOBUTILS.BackgroundWorker_StartCRS and reads the result as a
 * cursor collection, unlike LongProcedureStart, which uses scalar outputs. The constructor builds
 * the PL/SQL block with the same rule, turns the three flags into 0/1 integers, and passes the
 * workplace operation date. It derives from RCollectionServiceAdapter rather than
 * LongProcedureBase, so it declares the two error outputs itself.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Activity.Core.LongProcedure.Internal.Service
{
    [RReadCollection("JOBUTILS.BackgroundWorker_StartCRS", Method = RReadMethod.Cursor)]
    class RBackgroundWorkerStartLoadService: RCollectionServiceAdapter
    {
        public RBackgroundWorkerStartLoadService(string procName, string parameterString, string uniqueName, long opid, bool sqlTraceOn, bool doneInCount, bool isRollback, DateTime? workplaceOperDate)
        {
            string sp = string.Empty;
            ParameterString = parameterString;
            // Empty parameters send "." and call the procedure bare. Otherwise ":1" is appended,
            // so "PKG.RUN" with "x" gives "PKG.RUN(:1)".
            if (string.IsNullOrEmpty(ParameterString))
            {
                sp = procName;
                ParameterString = ".";
            }
            else
                sp = procName + "(:1)";
            // NULL, если процедура не задана
            if (string.IsNullOrWhiteSpace(sp))
                sp = "NULL";
            // A blank procedure name with no parameters arrives here as "NULL", which gives "BEGIN
            // NULL; END;".
            Stmtt = string.Format("BEGIN {0}; END;", sp);
            UniqueName = uniqueName;
            OPID = opid;
            // Convert.ToInt32 maps true to 1 and false to 0, so each flag is sent as a number.
            IsSQLTraceOn = Convert.ToInt32(sqlTraceOn);
            IsDoneInCount = Convert.ToInt32(doneInCount);
            IsRollback = Convert.ToInt32(isRollback);
            // The waiting time is always 0 for starts built by this constructor.
            Timeout = 0;
            WorkPlaceOperdate = workplaceOperDate;
        }
        /// <summary>
        /// Both error properties are marked Output, so the routine fills them rather than the
        /// caller.
        /// </summary>
        [RServiceProperty("p_sErrorCodes", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 4000)]
        public string Error { get; set; }
        [RServiceProperty("p_sErrorParameters", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32000)]
        public string ErrorParam { get; set; }
        [RServiceProperty("p_sBackgroundProc")]
        public string Stmtt { get; set; }
        [RServiceProperty("p_sProcUniqueName")]
        public string UniqueName { get; set; }
        [RServiceProperty("p_nOPID")]

        public long OPID { get; set; }
        [RServiceProperty("p_sProcParameter")]
        public string ParameterString { get; set; }
        [RServiceProperty("p_nIsSQLTraceOn")]
        public int IsSQLTraceOn { get; set; }
        [RServiceProperty("p_nIsDoneInCount")]
        public int IsDoneInCount { get; set; }
        [RServiceProperty("p_nIsRollback")]
        public int IsRollback { get; set; }
        [RServiceProperty("p_nWaitingTime")]
        public int Timeout { get; set; }
        [RServiceProperty("p_dtWorkPlaceOD", OutDbType = DbParameterType.DateTime)]
        public DateTime? WorkPlaceOperdate { get; set; }
    }
}
