/*
 * Maps the call that completes an operation document. The document ID goes in as input only, while
 * the error text, its parameters and the completion phase number are sent in and read back.
 * Because AutoAddErrorParam is off, the error fields are declared here explicitly.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;

namespace QUARATOR.BankOperation.Service
{
    [RServiceName("OPERDOC.CompleteElement", AutoAddErrorParam = false)]
    internal class RCompleteOperationDocumentService : RExecServiceAdapter
    {
		[RServiceProperty("p_nSEID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal OperationDocumentID { get; set; }

		[RServiceProperty("p_sERRS", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar, Size = 2000)]
		public string Errors { get; set; }

		[RServiceProperty("p_sERRP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar, Size = 2000)]
		public string ErrorParams { get; set; }

		[RServiceProperty("p_nPHLT", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Int)]
		public int CompletePhaseNumber { get; set; }
    }
}
