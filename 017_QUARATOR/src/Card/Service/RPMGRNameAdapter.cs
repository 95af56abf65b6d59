/*
 * Calls CLEARING.GET_PMGRNAME to turn a PMGR code into its name, returned in PMGRName as a string
 * of up to 254 characters.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Card.Service
{
    [RServiceName("CLEARING.GET_PMGRNAME", AutoAddErrorParam = false, ThisOnly = true)]
    public class RPMGRNameAdapter : RExecServiceAdapter
    {
        public RPMGRNameAdapter(Int32? pmgr)
        {
            this.PMGR = pmgr;
        }

        [RServiceProperty("PMGR", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
        public Int32? PMGR { get; set; }

        /// <summary>
        /// Shares the parameter name PMGR with the input; only Direction tells the two apart.
        /// </summary>
        [RServiceProperty("PMGR", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.String, Size = 254)]
        public String PMGRName { get; set; }
    }
}
