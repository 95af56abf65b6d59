/*
 * Wraps REGLAMENT.Reglament_NextGroup. The caller sets ReglamentGroupID, sent as p_nGroupID, and
 * after the call reads NextReglamentGroupID from the p_nNextGroupID output. The automatic error
 * parameter is turned off.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	/// <summary>
	/// Получение ID следующей группы
	/// </summary>
	[RServiceName("REGLAMENT.Reglament_NextGroup", AutoAddErrorParam=false)]
	internal class RReglamentGetNextGroupIDService : RExecServiceAdapter
	{
		/// <summary>
		/// ID Следующей группы
		/// </summary>
		private decimal m_NextReglamentGroupID;
		/// <summary>
		/// ID Группы
		/// </summary>
		private decimal m_ReglamentGroupID;
	
		[RServiceProperty("p_nGroupID", Direction=ParameterDirection.Input, OutDbType=DbParameterType.Number)]
		public decimal ReglamentGroupID
		{
			get {
				return m_ReglamentGroupID;
			}
			set {
				m_ReglamentGroupID = value;
			}
		}
		
		/// <summary>
		/// Output only: the private setter keeps callers from assigning it, and it holds 0 until
		/// the call fills it.
		/// </summary>
		[RServiceProperty("p_nNextGroupID", Direction=ParameterDirection.Output, OutDbType=DbParameterType.Number)]
		public decimal NextReglamentGroupID
		{
			get {
				return m_NextReglamentGroupID;
			}
			private set {
				m_NextReglamentGroupID = value;
			}
		}
	}
}
