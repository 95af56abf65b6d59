/*
 * Declares three database service adapters used by the reglament activities. Two are collection
 * loaders that read their rows through a data reader. The third is an exec service whose
 * ServerDate property takes the routine's return value as a date. The attributes name the
 * routines, and the adapter base classes perform the calls and fill the results.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Activity.Reglament.Internal
{
    [RReadCollection("REGLAMENT.TypicalReglaments_Load", Method = RReadMethod.DataReader)]
    internal class RTypicalReglamentsLoadService : RCollectionServiceAdapter
    {
        public RTypicalReglamentsLoadService()
        {
        }
    }

    [RServiceName("REGLAMENT.GetSysdate", AutoAddErrorParam = false)]
    internal class GetSysDateTimeService : RExecServiceAdapter
    {
        private DateTime m_dtServerDate;

        public GetSysDateTimeService()
        {
        }

        [RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Date)]
        public DateTime ServerDate
        {
            get { return m_dtServerDate; }
            private set { m_dtServerDate = value; }
        }
    }

    [RReadCollection("REGLAMENT.ReglamentsReadyToExecute_Load", Method = RReadMethod.DataReader)]
    internal class RReglamentsReadyToExecuteLoadService : RCollectionServiceAdapter
    {
        public RReglamentsReadyToExecuteLoadService()
        {
        }
    }
}
