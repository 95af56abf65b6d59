using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;

namespace QUARATOR.Registration.Service
{
    /// <summary>
    /// Registers a bank operation of the given event kind without processing any data and returns
    /// the ID of the new operation. The procedure and parameter names are not given in the code.
    /// </summary>
    [RServiceName("OPERATION_RUNNER.RegisterOperation", AutoAddErrorParam = false)]
    internal class RRegisterOperationService : RExecServiceAdapter
    {
        [RServiceProperty("p_nEventClassID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal EventClassID { get; set; }

        [RServiceProperty("p_nEventKindID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal EventKindID { get; set; }

        [RServiceProperty("p_dtOperationDate", Direction = ParameterDirection.Input, OutDbType = DbParameterType.DateTime)]
        public DateTime OperationDate { get; set; }

        [RServiceProperty("p_nBranchID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal? BranchID { get; set; }

        [RServiceProperty("p_nAgencyID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal? AgencyID { get; set; }

        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public long OperationID { get; set; }
    }
}
