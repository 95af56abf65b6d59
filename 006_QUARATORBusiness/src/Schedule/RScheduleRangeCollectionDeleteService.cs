/*
 * Deletes the ranges of one schedule by passing the collection's ScheduleID as p_Shid to
 * OBJECT_SCHEDULE.DeleteC17bySHID.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.Schedule
{
	[RServiceName("OBJECT_SCHEDULE.DeleteC17bySHID", AutoAddErrorParam = false)]
	internal class RScheduleRangeCollectionDeleteService : RExecServiceAdapter
	{
		public RScheduleRangeCollectionDeleteService(IScheduleRangeCollection content)
		{
			Content = content;
		}

		[RNonServiceProperty]
		public IScheduleRangeCollection Content { get; set; }

		/// <summary>
		/// The ID is read from Content when the service runs, not when the service is built.
		/// </summary>
		[RServiceProperty("p_Shid")]
		public decimal Value
		{
			get { return Content.ScheduleID; }
		}
	}
}
