/*
 * Parameter binding for the RMON.LinkChildOperation2Phase service. The operation ID goes in as a
 * decimal input and the new phase ID binds to p_nNewPHID, with no error parameter added
 * automatically.
 */
using System;
using System.Data;
using QUARATOR.Business.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    [RServiceName("RMON.LinkChildOperation2Phase", AutoAddErrorParam = false)]
    class RLinkChildBankOperationService : RExecServiceAdapter
    {
        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal OperationID
        { get; set; }

        [RServiceProperty("p_nNewPHID")]
        public int NewPHID
        { get; set; }
    }
}
