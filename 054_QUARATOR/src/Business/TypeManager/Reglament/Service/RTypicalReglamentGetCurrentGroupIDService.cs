/*
 * Wraps REGLAMENT.TypicalReglament_CurrentGroup. The caller sets TypicalReglamentID, sent as
 * p_nT16PFID, and after the call reads the group ID returned through the p_nGroupID output. The
 * private setter keeps that output read-only for callers.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	[RServiceName("REGLAMENT.TypicalReglament_CurrentGroup", AutoAddErrorParam=false)]
	internal class RTypicalReglamentGetCurrentGroupIDService : RExecServiceAdapter
	{
		private decimal m_TypicalReglamentID;
		private decimal m_ReglamentGroupID;
	
		[RServiceProperty("p_nT16PFID", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Number)]
		public decimal TypicalReglamentID
		{
			get {
				return m_TypicalReglamentID;
			}
			set {
				m_TypicalReglamentID = value;
			}
		}
		
		[RServiceProperty("p_nGroupID", Direction=ParameterDirection.Output, OutDbType=DbParameterType.Number)]
		public decimal ReglamentGroupID
		{
			get {
				return m_ReglamentGroupID;
			}
			private set {
				m_ReglamentGroupID = value;
			}
		}
	}
}
