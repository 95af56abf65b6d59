/*
 * Describes the parameters of JOBUTILS.BackgroundWorker_GetLogInfo for one background worker. The
 * worker id, unique name and done counter are sent and may come back changed. OPID and timeout are
 * only sent. A date and an integer return value come back. The parameterless constructor leaves
 * every field at its initial value, so the instance can be filled field by field.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Activity.Core.LongProcedure.Internal.Service
{
    [RServiceName("JOBUTILS.BackgroundWorker_GetLogInfo", AutoAddErrorParam = false)]
    class LongProcedureInfo: LongProcedureBase
    {
        /// <summary>
        /// Null means no worker id is sent. The constructor maps an id of 0 to null.
        /// </summary>
        decimal? m_Stidd = null;
        [RServiceProperty("p_nBackgroundWorkerID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Int64)]
        public decimal? Stidd
        {
            get { return m_Stidd; }
            set { m_Stidd = value; }
        }
        decimal m_opid = 0;
        [RServiceProperty("p_nOPID", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
        public decimal OPID
        {
            get { return m_opid; }
            set { m_opid = value; }
        }

        string m_UniqueName;
        [RServiceProperty("p_sProcUniqueName", Direction = System.Data.ParameterDirection.InputOutput, Size = 255, OutDbType = DbParameterType.String)]
        public string UniqueName
        {
            get { return m_UniqueName; }
            set { m_UniqueName = value; }
        }
        /// <summary>
        /// InputOutput, so the value set before the call is sent and the routine may overwrite it.
        /// </summary>
        [RServiceProperty("p_nDone", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Int64)]
        public decimal Progress { get; set; }

        /// <summary>
        /// Stored as decimal and exposed as int. Setting TimeOut to 30 stores 30m, and reading it
        /// gives 30.
        /// </summary>
        decimal timeOutt = 0;
        [RServiceProperty("p_nTimeOutSec", Direction = System.Data.ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
        public int TimeOut
        {
            get { return Convert.ToInt32(timeOutt); }
            set { timeOutt = (decimal)value; }
        }
        [RServiceProperty("p_dtDate", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.DateTime)]
        public DateTime Date { get; set; }
        [RServiceProperty("ret", Direction = System.Data.ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int64)]
        public int Ret { get; set; }

        public LongProcedureInfo(string uniqueName, decimal opid,decimal stidd, int timeOutt)
            : base()
        {
            UniqueName = uniqueName;
            OPID = opid;
            // Reset first so that a zero id leaves the parameter null: stidd 0 sends null, while
            // stidd 42 sends 42.
            this.Stidd = null;
            if (stidd != 0)
                this.Stidd = stidd;
            TimeOut = timeOutt;
        }
        // special ctor для чтения полей объекта (IBOHelper.GetObject())
        public LongProcedureInfo()
        { }
    }
}
