/*
 * Describes a call to OES.SuspectOperationCodes_Delete whose only input is the identifier sent as
 * p_nOEID.
 */
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Oes.Services
{
	[RServiceName("OES.SuspectOperationCodes_Delete", AutoAddErrorParam = false)]
	public class SuspectOperationInfoCodesDeleter : RExecServiceAdapter
	{
		[RServiceProperty("p_nOEID")]
		public decimal SuspectOperationInfoID { get; set; }
	}
}
