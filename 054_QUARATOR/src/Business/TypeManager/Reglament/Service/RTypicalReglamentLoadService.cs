/*
 * Reads REGLAMENT.TypicalReglament_Load as LOB string rows for one typical reglament. The long ID
 * given to the constructor is sent as p_nT16PFID.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	[RReadCollection("REGLAMENT.TypicalReglament_Load", Method=RReadMethod.LobAsStringArray)]
	internal class RTypicalReglamentLoadService : RCollectionServiceAdapter
	{
		private long m_TypicalReglamentID;
		
		public RTypicalReglamentLoadService(long typicalReglamentID) : base()
		{
			m_TypicalReglamentID = typicalReglamentID;
		}
		
		[RServiceProperty("p_nT16PFID")]
		public long TypicalReglamentID
		{
			get {
				return m_TypicalReglamentID;
			}
		}
	}
}
