/*
 * Any object that exposes a collection of its schedules.
 */
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
    public interface IObjectWithSchedulies : IObject
    {
        QUARATOR.Business.Schedule.IObjectScheduleCollection ScheduleCollection { get; }
    }
}
