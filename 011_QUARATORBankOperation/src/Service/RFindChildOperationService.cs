/*
 * Maps a function call that looks up a child operation under a parent operation ID for a given
 * typical operation ID. Both inputs are fixed by the constructor and exposed read-only, and the
 * function's return value is written into ChildOperationID.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;

namespace QUARATOR.BankOperation.Service
{
    [RServiceName("OPERATION_RUNNER.FindChildOperation", AutoAddErrorParam = false)]
    internal class RFindChildOperationService : RExecServiceAdapter
    {
        #region Members

        private decimal m_nOperationID = default(decimal);
        private decimal m_nTypicalOperationID = default(decimal);
        private decimal? m_nFoundOperationID = null;
        #endregion

        #region Constructor

        public RFindChildOperationService(decimal opid, decimal typicalOperationID)
        {
            m_nOperationID = opid;
            m_nTypicalOperationID = typicalOperationID;
        }

        #endregion

        #region Public properties

        [RServiceProperty("p_nParentOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
    public decimal OperationID { get { return m_nOperationID; } }

        [RServiceProperty("p_nTypicalOperationID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
    public decimal TypicalOperationID { get { return m_nTypicalOperationID; } }

        /// <summary>
        /// The result is nullable and stays null until a call stores the return value through the
        /// private setter. A null here means either the call has not run or it returned no value.
        /// </summary>
        [RServiceProperty("Result", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
public decimal? ChildOperationID { get { return m_nFoundOperationID; } private set { m_nFoundOperationID = value; } }

        #endregion
    }
}
