/*
 * Links a schedule type to an optional object type ID, with a mandatory flag.
 */
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
    public interface IScheduleTypeLink : IObject
    {
        IScheduleType ScheduleType { get; }

        decimal? ObjectTypeID { get; }

        bool IsMandatory { get; }
    }
}
