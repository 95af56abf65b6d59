/*
 * Maps the call that creates an operation document. Nearly every property is sent in and read
 * back, so after execution the ID, parent, source and object fields hold whatever the procedure
 * left in them. The nullable properties let the parent and object fields be passed without a
 * value. Unlike the other document services here, its attribute leaves AutoAddErrorParam at its
 * default.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;

namespace QUARATOR.BankOperation.Service
{
    [RServiceName("OPERDOC.CreateElementEx2")]
    internal class RCreateOperationDocumentService : RExecServiceAdapter
    {
		/// <summary>
		/// This is input-output, so after the call the property carries whatever document ID the
		/// procedure left in p_nSEID.
		/// </summary>
		[RServiceProperty("p_nSEID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal OperationDocumentID { get; set; }

		[RServiceProperty("p_nPSID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal? ParentDocumentID { get; set; }

		[RServiceProperty("p_nFDID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal SourceDocumentID { get; set; }

		[RServiceProperty("p_nOPID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal OperationID { get; set; }

		[RServiceProperty("p_nDCID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal? PrimaryObjectID { get; set; }

		[RServiceProperty("p_nSDID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal? SecondaryObjectID { get; set; }

		[RServiceProperty("p_nDCTP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal? PrimaryObjectTypeID { get; set; }

		[RServiceProperty("p_nSDTP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal? SecondaryObjectTypeID { get; set; }

		[RServiceProperty("p_nDWID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal? PrimaryObjectDivisionID { get; set; }

		[RServiceProperty("p_nSWID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal? SecondaryObjectDivisionID { get; set; }

		/// <summary>
		/// This is the only input-only parameter, so the creation phase number is not read back.
		/// </summary>
		[RServiceProperty("p_nPHID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Int)]
		public int CreatedPhaseNumber { get; set; }

		[RServiceProperty("p_nIDTP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Decimal)]
		public decimal TypicalOperationDocumentID { get; set; }
	}
}
