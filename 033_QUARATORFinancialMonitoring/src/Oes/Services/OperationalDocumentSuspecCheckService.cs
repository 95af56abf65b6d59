/*
 * Describes a call to OES.CHECK_SEID_FOR_FSFM for one operation and its document. The constructor
 * sets the operation, document, department, employee, date and a flag for sending to OES. The
 * routine returns a decision number, read as a SuspectOperationDecision through Decision, and
 * error strings that Errors wraps in a collection.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Oes.Services
{
	[RServiceName("OES.CHECK_SEID_FOR_FSFM", AutoAddErrorParam = false)]
	public class OperationalDocumentSuspecCheckService : RExecServiceAdapter
	{
		public OperationalDocumentSuspecCheckService(decimal nOperationID, decimal nOperationalDocumentID,
			decimal nDepartmentID, decimal nEmployeeID, DateTime dtOperationDate, bool bNeedToCreateOes)
		{
			OperationID = nOperationID;
			OperationalDocumentID = nOperationalDocumentID;
			DepartmentID = nDepartmentID;
			EmployeeID = nEmployeeID;
			OperationDate = dtOperationDate;
			NeedToCreateOes = bNeedToCreateOes;
		}

		[RServiceProperty("p_nOPID")]		
		public decimal OperationID { get; set; }

		[RServiceProperty("p_nSEID")]
		public decimal OperationalDocumentID { get; set; }

		[RServiceProperty("p_nOWID")]
		public decimal DepartmentID { get; set; }

		[RServiceProperty("p_nEMID")]
		public decimal EmployeeID { get; set; }

		[RServiceProperty("p_dOPDT")]
		public DateTime OperationDate { get; set; }

		/// <summary>
		/// It is private and never assigned in this class, so it starts at decimal's default of 0
		/// even though it is declared InputOutput.
		/// </summary>
		[RServiceProperty("p_nDecisionTreeID", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Int32)]
		private decimal DecisionTreeID { get; set; }

		/// <summary>
		/// Unlike the create service, the flag is kept as bool rather than converted to 1 or 0.
		/// </summary>
		[RServiceProperty("p_nSendToOes")]
		public bool NeedToCreateOes { get; set; }

		/// <summary>
		/// It is private and never assigned here, so it stays null.
		/// </summary>
		[RServiceProperty("p_sSearchSLMask")]
		private string StoplistSearchMask { get; set; }

		[RServiceProperty("p_nDecision", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Int32)]
		private decimal DecisionID { get; set; }
		
		[RNonServiceProperty]
		public SuspectOperationDecision Decision { get { return (SuspectOperationDecision) DecisionID; } }

		[RServiceProperty("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.String, Size= 32767)]
		private string ErrorCodes { get; set; }
		[RServiceProperty("p_sErrorParams", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.String, Size= 32767)]
		private string ErrorParams { get; set; }
		
		[RNonServiceProperty]
		public QUARATOR.Core.IErrorCollection Errors 
		{
			// Blank ErrorCodes gives an empty collection; otherwise codes and parameters are
			// wrapped together, with a new instance on each read.
			get { return !String.IsNullOrWhiteSpace(ErrorCodes)
						 ? (QUARATOR.Core.IErrorCollection) new RErrorCollection(ErrorCodes, ErrorParams)
						 : new RErrorCollection(); }
		}
	}
}
