/*
 * Wraps a call to INITSUBJ.MayI. The object id and type id are sent as tagid and tagit, and the
 * integer return value is exposed as a bool in which any nonzero result means true.
 */
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.Security.Internal.Service
{
	[RServiceNameAttribute("INITSUBJ.MayI", AutoAddErrorParam = false)]
	internal class MayIService:RExecServiceAdapter
	{
		public MayIService(long objectID, long typeID)
		{
			ObjectID = objectID;
			TypeID = typeID;
		}

		[RServiceProperty("tagid")]
		public long ObjectID { get; private set; }

		[RServiceProperty("tagit")]
		public long TypeID { get; private set; }

		[RServiceProperty(Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Integer)]
		private int InternalValue { get; set; }

		[RNonServiceProperty]
		public bool Value { get { return (InternalValue == 0) ? false : true; } }
	}
}
