/*
 * Describes a call to RMON.ChangeStateDiedPhase, which sets a new state for the phase identified
 * by operation id and PHID. The constructor supplies every input. A Decimal result is declared as
 * output in Ret.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Common;
using QUARATOR.Business.BankOperation;

namespace QUARATOR.ViewModel.Core.Service.Internal
{
    [RServiceName("RMON.ChangeStateDiedPhase", AutoAddErrorParam = false)]
    internal class RChangeStateDiedPhaseService : RExecServiceAdapter
    {
        public RChangeStateDiedPhaseService(decimal opid, int phid, BankPhaseState state)
        {
            OperationID = opid;
            PHID = phid;
            // The BankPhaseState value is stored as its underlying integer to match the Int32
            // parameter type.
            State = (int)state;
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

        [RServiceProperty("p_nNewSTAT", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
        public int State
        {
            get;
            set;
        }

        [RServiceProperty("p_nRet", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal Ret
        {
            get;
            set;
        }
    }
}
