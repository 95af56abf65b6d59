/*
 * Loads fields for one specific object by pairing the object ID given at construction with this
 * type's ID in RClassCustomAttributesLoadService.
 */
using QUARATOR.Common;
using QUARATOR.Core.Metadata.Internal.Service;

namespace QUARATOR.TypeManager
{
	internal class RCustomObjectType : RType
	{
		private long m_ObjectID;

		public RCustomObjectType(long objectID, long typeID)
			: base((decimal)typeID, false)
		{
			m_ObjectID = objectID;
		}

		protected override RCollectionServiceAdapter GetFieldsCollectionServiceAdapter()
		{
			return new RClassCustomAttributesLoadService(m_ObjectID, (long)ID);
		}
	}
}
