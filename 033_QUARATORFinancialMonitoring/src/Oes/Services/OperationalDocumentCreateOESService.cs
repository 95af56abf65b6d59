/*
 * Describes a call to OES.CREATE_OES. The constructor fills the five inputs: document, department,
 * employee, operation date and a flag. The outputs are an OES identifier plus error code and
 * parameter strings, which Errors turns into an error collection.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Oes.Services
{
	[RServiceName("OES.CREATE_OES", AutoAddErrorParam = false)]
	public class OperationalDocumentCreateOESService: RExecServiceAdapter
	{
		public OperationalDocumentCreateOESService(decimal nOperationalDocumentID, decimal nDepartmentID, 
			decimal nEmployeeID, DateTime dtOperationDate, bool bNeedToEvalDecision)
		{
			OperationalDocumentID = nOperationalDocumentID;
			DepartmentID = nDepartmentID;
			EmployeeID = nEmployeeID;
			OperationDate = dtOperationDate;
			// The flag goes out as a number because the property is decimal, so true gives 1 and
			// false gives 0.
			NeedToEvalDecision = bNeedToEvalDecision ? 1 : 0;
		}

		[RServiceProperty("p_nSEID")]
		public decimal OperationalDocumentID { get; set; }

		[RServiceProperty("p_nOWID")]
		public decimal DepartmentID { get; set; }

		[RServiceProperty("p_nEMID")]
		public decimal EmployeeID { get; set; }

		[RServiceProperty("p_dOPDT")]
		public DateTime OperationDate { get; set; }

		[RServiceProperty("p_nEvalDecision")]
		public decimal NeedToEvalDecision { get; set; }

		[RServiceProperty("p_nOEID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Int32)]
		public decimal OesID { get; set; }

		/// <summary>
		/// Both error strings are private and sized to 32767, so callers reach them only through
		/// Errors.
		/// </summary>
		[RServiceProperty("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32767)]
		private string ErrorCodes { get; set; }
		[RServiceProperty("p_sErrorParams", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32767)]
		private string ErrorParams { get; set; }

		[RNonServiceProperty]
		public QUARATOR.Core.IErrorCollection Errors
		{
			get
			{
				// Null, empty or whitespace ErrorCodes gives an empty collection and ErrorParams
				// is ignored. Otherwise both strings are passed on, and a new collection is built
				// on every read.
				return !String.IsNullOrWhiteSpace(ErrorCodes)
					 ? (QUARATOR.Core.IErrorCollection)new RErrorCollection(ErrorCodes, ErrorParams)
					 : new RErrorCollection();
			}
		}
	}
}
