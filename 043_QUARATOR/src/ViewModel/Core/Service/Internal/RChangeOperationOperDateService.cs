/*
 * Describes a call to RMON.SetOperationOperDate. The operation id and the new date go in as
 * Decimal and Date input parameters, and the previous date is declared as a Date output. The
 * constructor fills both inputs.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Common;

namespace QUARATOR.ViewModel.Core.Service.Internal
{
    [RServiceName("RMON.SetOperationOperDate", AutoAddErrorParam = false)]
    internal class RChangeOperationOperDateService : RExecServiceAdapter
    {
        public RChangeOperationOperDateService(decimal opid, DateTime operDate)
            : base()
        {
            OperationID = opid;
            OperDate = operDate;
        }

        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal OperationID
        {
            get;
            set;
        }

        [RServiceProperty("p_dtNewDate", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Date)]
        public DateTime OperDate
        {
            get;
            set;
        }

        [RServiceProperty("p_dtOldDate", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Date)]
        public DateTime? PreviousOperDate
        {
            get;
            set;
        }
    }
}
