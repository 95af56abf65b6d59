/*
 * Wraps a call to the database routine TYPE_MANAGER.CheckCustomObjectAttributes. It passes the
 * object and type IDs as p_nObjectID and p_nTypeID and reads back the integer return value, and
 * IsExist treats any non-zero result as true.
 */
using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.Metadata.Internal.Service
{
	[RServiceName("TYPE_MANAGER.CheckCustomObjectAttributes", AutoAddErrorParam = false)]
	internal class RCheckCustomObjectAttributesService : RExecServiceAdapter
	{
		public RCheckCustomObjectAttributesService(long objectID,long typeID)
		{
			ObjectID = objectID;
			TypeID = typeID;
		}

		[RServiceProperty("p_nObjectID")]
		public long ObjectID { get; set; }

		[RServiceProperty("p_nTypeID")]
		public long TypeID { get; set; }

		[RServiceProperty("Result", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Integer)]
		public int Result { get; set; }

		[RNonServicePropertyAttribute]
		public bool IsExist
		{
			get { return Convert.ToBoolean(Result); }
		}

	}
}
