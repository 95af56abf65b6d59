/*
 * Deletes every schedule row of one owner by passing the owner's ID and type to
 * OBJECT_SCHEDULE.DeleteC18. RObjectScheduleCollection.Delete uses it.
 */
using QUARATOR.Common;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
	[RServiceName("OBJECT_SCHEDULE.DeleteC18", AutoAddErrorParam = false)]
	internal class RObjectScheduleCollectionDeleteService : RExecServiceAdapter
	{
		public RObjectScheduleCollectionDeleteService(IObject owner)
		{
			Owner = owner;
		}

		[RNonServiceProperty]
		public IObject Owner { get; set; }

		/// <summary>
		/// Both parameters are read from Owner when the service runs, so Owner must be set by then.
		/// </summary>
		[RServiceProperty("p_ObjectID")]
		public decimal ObjectID
		{
			get { return Owner.ID; }
		}

		[RServiceProperty("p_ObjectType")]
		public decimal ObjectTypeID
		{
			get { return (decimal)Owner.TypeID; }
		}
	}
}
