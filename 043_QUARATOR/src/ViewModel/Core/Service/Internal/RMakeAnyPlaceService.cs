/*
 * Describes a call to RMON.MakeAnyPlace with two inputs, both set by the constructor: the
 * operation id as Decimal and PHID as Int32. No output parameter is declared.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.ViewModel.Core.Service.Internal
{
    [RServiceName("RMON.MakeAnyPlace", AutoAddErrorParam = false)]
    internal class RMakeAnyPlaceService : RExecServiceAdapter
    {
        public RMakeAnyPlaceService(decimal opid, int phid)
        {
            OperationID = opid;
            PHID = phid;
        }

        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal OperationID
        {
            get;
            set;
        }

        [RServiceProperty("p_nPHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
        public int PHID
        {
            get;
            set;
        }
    }
}
