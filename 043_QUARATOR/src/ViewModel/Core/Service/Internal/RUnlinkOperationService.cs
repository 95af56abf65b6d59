/*
 * Describes a call to RMON.UnLinkOperation whose only input is the operation id as Decimal, set by
 * the constructor. Nothing is declared as output.
 */
using System;
using QUARATOR.Core;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.ViewModel.Core.Service.Internal
{
    [RServiceName("RMON.UnLinkOperation", AutoAddErrorParam = false)]
    internal class RUnlinkOperationService : RExecServiceAdapter
    {
        public RUnlinkOperationService(decimal opid)
        {
            OperationID = opid;
        }

        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal OperationID
        {
            get;
            set;
        }
    }
}
