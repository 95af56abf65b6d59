/*
 * Maps the call that saves an operation document and rolls it back in one step. It takes the same
 * inputs as the save-and-complete service: the document, object, division and typical-document IDs
 * as non-nullable decimals. The integer status comes back through p_nRET. The phase number, sent
 * and read back through p_nPHLT, is the rollback phase rather than the completion phase.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;

namespace QUARATOR.BankOperation.Service
{
    [RServiceName("OPERDOC.SaveAndRollbackElement", AutoAddErrorParam = false)]
    internal class RSaveAndRollbackOperationDocumentService : RExecServiceAdapter
    {
		[RServiceProperty("p_nSEID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal OperationDocumentID { get; set; }

		/// <summary>
		/// This is filled only from the call through its private setter, and it reads 0 before
		/// execution.
		/// </summary>
		[RServiceProperty("p_nRET", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Int)]
		public int Result { get; private set; }

		/// <summary>
		/// Here the error fields are sent in and read back, so any errors the procedure produces
		/// reach the caller.
		/// </summary>
		[RServiceProperty("p_sERRS", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar, Size = 2000)]
		public string Errors { get; set; }

		/// <summary>
		/// It pairs with Errors and is sent and read back the same way, within 2000 characters.
		/// </summary>
		[RServiceProperty("p_sERRP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.NVarChar, Size = 2000)]
		public string ErrorParams { get; set; }

		[RServiceProperty("p_nDCID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal PrimaryObjectID { get; set; }

		[RServiceProperty("p_nSDID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal SecondaryObjectID { get; set; }

		[RServiceProperty("p_nDCTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal PrimaryObjectTypeID { get; set; }

		[RServiceProperty("p_nSDTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal SecondaryObjectTypeID { get; set; }

		[RServiceProperty("p_nDWID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal PrimaryObjectDivisionID { get; set; }

		[RServiceProperty("p_nSWID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal SecondaryObjectDivisionID { get; set; }

		/// <summary>
		/// The plain rollback service uses p_nPHID, but this one passes the rollback phase through
		/// p_nPHLT.
		/// </summary>
		[RServiceProperty("p_nPHLT", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Int)]
		public int RollbackPhaseNumber { get; set; }

		[RServiceProperty("p_nIDTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal TypicalOperationDocumentID { get; set; }
	}
}
