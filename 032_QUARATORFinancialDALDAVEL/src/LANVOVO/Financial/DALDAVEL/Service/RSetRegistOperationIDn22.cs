/*
 * Has the same shape as RSetRegistOperationIDb98 but calls TREASUREREG.SetRegistOperationIDn22. It
 * takes an operation ID and a row ID as input parameters. After the call runs, it exposes the
 * countRecUpd output as CountRecordUpdated.
 */
using QUARATOR.Common;
using System.Data;

namespace LANVOVO.Financial.DALDAVEL.Service
{
    [RServiceName("TREASUREREG.SetRegistOperationIDn22", AutoAddErrorParam = false)]
    public class RSetRegistOperationIDn22 : RExecServiceAdapter
    {
        public RSetRegistOperationIDn22(decimal opid, string rowid)
        {
            OPID = opid;
            ROWID = rowid;
        }

       

        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        private decimal OPID { get; set; }


        /// <summary>
        /// The row ID is sent as VarChar2 text, while OPID is sent as a Number.
        /// </summary>
        [RServiceProperty("p_sROWID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.VarChar2)]
        private string ROWID { get; set; }

        /// <summary>
        /// The private setter means callers can only read this output.
        /// </summary>
        [RServiceProperty("countRecUpd", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        public decimal CountRecordUpdated { get; private set; }

    }
}
