/*
 * Calls CLEARING.GET_SRVI with four inputs taken through the constructor and returns a
 * one-character string in SRVI.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Card.Service
{
    [RServiceName("CLEARING.GET_SRVI", AutoAddErrorParam = false, ThisOnly = true)]
    public class RSRVIAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Stores the arguments unchanged. AGID has the same nullable decimal type as
        /// RCardTransactionCardPayments.AGID, and P026 is sent as Int32.
        /// </summary>
        public RSRVIAdapter(String p022, int? p026, decimal? agid, String trmt)
        {
            this.P022 = p022;
            this.P026 = p026;
            this.AGID = agid;
            this.TRMT = trmt;
        }

        [RServiceProperty("P022", Direction = ParameterDirection.Input, OutDbType = DbParameterType.String)]
        public String P022 { get; set; }

        [RServiceProperty("P026", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int32)]
        public Int32? P026 { get; set; }

        [RServiceProperty("AGID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int64)]
        public Decimal? AGID { get; set; }

        [RServiceProperty("TRMT", Direction = ParameterDirection.Input, OutDbType = DbParameterType.String)]
        public String TRMT { get; set; }

        /// <summary>
        /// Size 1 limits the returned value to a single character.
        /// </summary>
        [RServiceProperty("SRVI", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.String, Size = 1)]
        public String SRVI { get; set; }
    }
}
