/*
 * Holds the protocols of one external system, read through a mapped stored procedure whose p_nSYID
 * parameter is taken from the ID of ExternalSystem. FindById searches the loaded items by the ID
 * of their typical protocol, not by their own ID, and returns null when nothing matches.
 */
using System.Linq;

using QUARATOR.Common;

namespace QUARATOR.Business.ExternalSystem
{
	[RReadCollection("EXTERNAL_SYSTEM.Protocol_GetListCRS", AutoAddErrorParam = false, Method = RReadMethod.Mapping)]
	public class RExternalSystemProtocolList : RBaseObjectCollection<RExternalSystemProtocol>
	{
		#region Поля

		private RExternalSystem objExternalSystem;

		#endregion

		#region Конструкторы

		public RExternalSystemProtocolList(RExternalSystem p_objExternalSystem)
		{
			ExternalSystem = p_objExternalSystem;
		}

		#endregion
 
		#region Свойства

		#region ExternalSystem

		public RExternalSystem ExternalSystem
		{
			get
			{
				return objExternalSystem;
			}

			set
			{
				objExternalSystem = value;
			}
		}


		[RServiceProperty("p_nSYID")]
		private decimal ExternalSystemID
		{
			get
			{
				// Reading this while ExternalSystem is null throws a NullReferenceException.
				return ExternalSystem.ID;
			}
		}

		#endregion

		#endregion

		#region Public методы

		#region FindById

		public RExternalSystemProtocol FindById(decimal p_nProtocolID)
		{
			// Returns the first match in collection order, so any later items with the same ID are
			// ignored.
			RExternalSystemProtocol objReturn = this.FirstOrDefault<RExternalSystemProtocol>(
				p => p.TypicalExternalSystemProtocol.ID == p_nProtocolID);

			return objReturn;
		}

		#endregion

		#endregion
	}
}
