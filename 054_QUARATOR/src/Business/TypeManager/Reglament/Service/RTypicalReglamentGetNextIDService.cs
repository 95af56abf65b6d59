/*
 * Fetches a new typical reglament ID from REGLAMENT.TypicalReglament_GetNextID. There are no
 * inputs, and the ID arrives through the p_nT16PFID output.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	[RServiceName("REGLAMENT.TypicalReglament_GetNextID", AutoAddErrorParam=false)]
	internal class RTypicalReglamentGetNextIDService : RExecServiceAdapter
	{
		private decimal m_TypicalReglamentID;
	
		[RServiceProperty("p_nT16PFID", Direction=ParameterDirection.Output, OutDbType=DbParameterType.Number)]
		public decimal TypicalReglamentID
		{
			get {
				return m_TypicalReglamentID;
			}
			private set {
				m_TypicalReglamentID = value;
			}
		}
	}
}
