/*
 * Defines the parameters for a call to RMON.GetProspectivePhaseState. The constructor sets the
 * operation ID, PHID and rollback flag as inputs. After the call, the Int32 Result lands in
 * ProspectiveState, and the p_ERROR and p_ERROR_PARAM outputs, with buffers of 4000 and 32000,
 * fill Errors and ErrorParameters.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
	[RServiceName("RMON.GetProspectivePhaseState", AutoAddErrorParam = false)]
	internal class RGetProspectivePhaseStateService : RExecServiceAdapter
	{
		[RServiceProperty("p_nIsRollback", Direction = ParameterDirection.Input)]
		public int IsRollback { get; set; }

		[RServiceProperty("p_nOPID", Direction = ParameterDirection.Input)]
		public decimal OperationID { get; set; }

		[RServiceProperty("p_nPHID", Direction = ParameterDirection.Input)]
		public int PHID { get; set; }

		[RServiceProperty("Result", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Int32)]
		public int ProspectiveState { get; set; }

		[RServiceProperty("p_ERROR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 4000)]
		public string Errors { get; set; }

		[RServiceProperty("p_ERROR_PARAM", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 32000)]
		public string ErrorParameters { get; set; }

		public RGetProspectivePhaseStateService(decimal opid, int phid, bool isRollback)
		{
			OperationID = opid;
			PHID = phid;
			// The rollback flag is passed as 1 or 0, the same way as in the other service
			// wrappers.
			IsRollback = isRollback ? 1 : 0;
		}
	}
}
