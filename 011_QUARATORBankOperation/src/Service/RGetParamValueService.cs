/*
 * Maps the call that reads one named parameter of an operation document. The document ID and name
 * go in. A type code, a text value and a separate date value come back, in the same shape as the
 * operation result service. The outputs have private setters, so they are filled only from the
 * call, while both inputs can be set before execution.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;

namespace QUARATOR.BankOperation.Service
{
    [RServiceName("RPARAM.GetParamEx", AutoAddErrorParam = false)]
    internal class RGetParamValueService : RExecServiceAdapter
    {
        [RServiceProperty("p_nSEID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        public decimal OperationDocumentID { get; set; }

        [RServiceProperty("p_sPRNM", Direction = ParameterDirection.Input, OutDbType = DbParameterType.NVarChar)]
        public string Name { get; set; }

        [RServiceProperty("p_nPHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
        private int? PhaseNumberAssignedValue { get; set; }

        [RServiceProperty("p_sPRTP", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NVarChar, Size = 10)]
        public string ParameterType { get; private set; }

        [RServiceProperty("p_sPRVL", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NVarChar, Size = 32000)]
        public string Value { get; private set; }

        [RServiceProperty("p_dtPRVL", Direction = ParameterDirection.Output, OutDbType = DbParameterType.DateTime)]
        public DateTime? DateValue { get; private set; }
    }
}
