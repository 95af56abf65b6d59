/*
 * Collection of schedule ranges that also carries the schedule ID and schedule type.
 */
using QUARATOR.Collection;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
    public interface IScheduleRangeCollection : IObjectCollection<IScheduleRange>
    {
        decimal ScheduleID { get; }

        IScheduleType ScheduleType { get; }
    }
}
