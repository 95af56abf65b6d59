/*
 * Collection of object schedules that exposes the object owning it.
 */
using QUARATOR.Collection;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
    public interface IObjectScheduleCollection: IObjectCollection<IObjectSchedule>
    {
        IObject Owner { get; }
    }
}
