/*
 * Reads a type's methods through a stored procedure, passing the type ID fixed at construction as
 * its single parameter.
 */
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
	[RReadCollection("TYPE_MANAGER.LoadTypeMethods", Method = RReadMethod.Procedure)]
	internal class RMethodsLoadService : RCollectionServiceAdapter
	{
		private decimal m_TypeID;

		public RMethodsLoadService(decimal typeID)
		{
			this.m_TypeID = typeID;
		}

		[RServiceProperty("p_nTypeID")]
		public decimal TypeID
		{
			get
			{
				return this.m_TypeID;
			}
		}
	}
}
