/*
 * Calls CLEARING.GET_PMGR with a transaction's STRF as Int64 input and exposes the function's
 * Int32 return value as PMGR, the type RPMGRNameAdapter takes as its input.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Card.Service
{
    [RServiceName("CLEARING.GET_PMGR", AutoAddErrorParam = false, ThisOnly = true)]
    public class RPMGRAdapter : RExecServiceAdapter
    {
        public RPMGRAdapter(Decimal strf)
        {
            this.STRF = strf;
        }

        [RServiceProperty("STRF", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
        public Decimal STRF { get; set; }

        [RServiceProperty("PMGR", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int32)]
        public Int32? PMGR { get; set; }
    }
}
