using QUARATOR.Collection;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
    /// <summary>
    /// Тип расписания для объекта ObjectSchedule.
    /// </summary>
    public interface IScheduleType: IObject
    {
        /// <summary>
        /// SystemName is a standard collection item, not a plain string.
        /// </summary>
        IStandardCollectionItem SystemName { get; }
    }
}
