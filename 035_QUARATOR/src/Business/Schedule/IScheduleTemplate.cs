/*
 * Schedule template with a type, a condition flag and expression, an integer priority and its
 * schedule.
 */
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
    public interface IScheduleTemplate: IObject
    {
        IScheduleType ScheduleType { get; }

        bool IsCondition { get; }

        string ConditionExpression { get; }

        int Priority { get; }

        IObjectSchedule Schedule { get; }
    }
}
