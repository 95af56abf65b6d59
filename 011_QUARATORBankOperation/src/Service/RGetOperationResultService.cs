/*
 * Maps the call that reads an operation's result for one operation ID. Three output parameters
 * carry it back: a type code, the value as text of up to 32000 characters, and a separate date
 * value. RBankOperationResult reads them after Execute, splitting the text on semicolons and using
 * DateValue only for a single date. Unlike most services here, AutoAddErrorParam is on.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;

namespace QUARATOR.BankOperation.Service
{
    [RServiceName("RMON.GetOperationResult", AutoAddErrorParam = true)]
    internal class RGetOperationResultService : RExecServiceAdapter
    {
        #region Members
        private decimal m_nOperationID = default(decimal);
        #endregion

        #region Constructor

        public RGetOperationResultService(decimal opid)
        {
            m_nOperationID = opid;
        }

        #endregion

        #region Public properties

        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal OperationID { get { return m_nOperationID; } }

        [RServiceProperty("p_sPRTP", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NVarChar, Size = 10)]
        public string ResultType { get; private set; }

        [RServiceProperty("p_sPRVL", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NVarChar, Size = 32000)]
        public string Value { get; private set; }

        [RServiceProperty("p_dtPRVL", Direction = ParameterDirection.Output, OutDbType = DbParameterType.DateTime)]
        public DateTime? DateValue { get; private set; }
        #endregion
    }
}
