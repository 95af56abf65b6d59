/*
 * Loads the collection from REGLAMENT.ReglamentGroupItems_Load for one reglament, read as LOB
 * string rows. The ID given to the constructor is sent as p_nN16GRID.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Reglament.Service
{
	[RReadCollection("REGLAMENT.ReglamentGroupItems_Load", Method=RReadMethod.LobAsStringArray)]
	internal class RReglamentGroupItemsLoadService : RCollectionServiceAdapter
	{
		private Decimal m_ReglamentID;
		
		public RReglamentGroupItemsLoadService(Decimal reglamentID) : base()
		{
			m_ReglamentID = reglamentID;
		}
		
		[RServiceProperty("p_nN16GRID")]
		public Decimal ReglamentID
		{
			get {
				return m_ReglamentID;
			}
		}
	}
}
