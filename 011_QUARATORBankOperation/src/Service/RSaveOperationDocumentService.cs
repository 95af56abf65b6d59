/*
 * Maps the call that saves an operation document without completing or rolling it back. Every
 * field except the status is input only, so unlike the save-and-complete and save-and-rollback
 * services, no error text or phase number comes back. It also sends a source document ID through
 * p_nFDID, which those two services do not.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;

namespace QUARATOR.BankOperation.Service
{
    [RServiceName("OPERDOC.Save", AutoAddErrorParam = false)]
    internal class RSaveOperationDocumentService : RExecServiceAdapter
    {
		[RServiceProperty("p_nSEID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal OperationDocumentID { get; set; }

		/// <summary>
		/// This is the only output; it is filled from the call through the private setter and reads
		/// 0 before execution.
		/// </summary>
		[RServiceProperty("p_nRET", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Int)]
		public int Result { get; private set; }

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

		[RServiceProperty("p_nIDTP", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal TypicalOperationDocumentID { get; set; }

		/// <summary>
		/// This is the same p_nFDID parameter the create service uses, but here it is input only
		/// and never nullable.
		/// </summary>
		[RServiceProperty("p_nFDID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal SourceDocumentID { get; set; }
	}
}
