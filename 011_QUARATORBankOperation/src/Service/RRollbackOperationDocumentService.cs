/*
 * Maps the call that rolls back an operation document. The document ID is input only; error text,
 * error parameters and the phase number are sent in and read back. It mirrors the complete
 * service, but sends its phase through p_nPHID instead of p_nPHLT.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;

namespace QUARATOR.BankOperation.Service
{
    [RServiceName("OPERDOC.RollbackElement", AutoAddErrorParam = false)]
    internal class RRollbackOperationDocumentService : RExecServiceAdapter
    {
		[RServiceProperty("p_nSEID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal OperationDocumentID { get; set; }

		[RServiceProperty("p_sERRS", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar, Size = 2000)]
		public string Errors { get; set; }

		[RServiceProperty("p_sERRP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar, Size = 2000)]
		public string ErrorParams { get; set; }

		[RServiceProperty("p_nPHID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Int)]
		public int RollbackPhaseNumber { get; set; }
    }
}
