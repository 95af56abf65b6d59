/*
 * Describes a collection read through the procedure TYPE_MANAGER.Class_GetCustAttributes_SRC,
 * binding the type and object IDs as p_nTypeID and p_nObjectID. The type ID is fixed at
 * construction because its property has no setter.
 */
using QUARATOR.Common;
using QUARATOR.TypeManager;

namespace QUARATOR.Core.Metadata.Internal.Service
{
	[RReadCollection("TYPE_MANAGER.Class_GetCustAttributes_SRC", Method = RReadMethod.Procedure)]
	internal class RClassCustomAttributesLoadService : RCollectionServiceAdapter
	{
		private long m_TypeID;
		public RClassCustomAttributesLoadService(long objectID, long typeID)
		{
			m_TypeID = typeID;
			ObjectID = objectID;
		}

		[RServiceProperty("p_nTypeID")]
		public long TypeID
		{
			get { return m_TypeID; }
		}

		[RServiceProperty("p_nObjectID")]
		public long ObjectID { get; set; }
	}
}
