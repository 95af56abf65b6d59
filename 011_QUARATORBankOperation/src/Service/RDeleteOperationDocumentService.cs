/*
 * Maps the call that deletes an operation document by its ID. The return value goes into a private
 * nullable property, so callers cannot read it from outside.
 */
using System;
using System.Data;

using QUARATOR.Core;
using QUARATOR.Data;
using QUARATOR.Common;

namespace QUARATOR.BankOperation.Service
{
    [RServiceName("OPERDOC.DeleteElement", AutoAddErrorParam = false)]
    internal class RDeleteOperationDocumentService : RExecServiceAdapter
    {
		[RServiceProperty("p_nSEID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Decimal)]
		public decimal OperationDocumentID { get; set; }

		[RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
		private decimal? result { get; set; }
    }
}
