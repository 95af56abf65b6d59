using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
    /// <summary>
    /// Расписание для объекта.
    /// Состоит из объекта-владельца (Owner), типа расписания (ScheduleType) и коллекции рабочих периодов
    /// </summary>
    public interface IObjectSchedule : IObject
    {
        IObject Owner { get; }

        IScheduleRangeCollection ScheduleContent { get; }

        IScheduleType ScheduleType { get; }

        /// <summary>
        /// ConditionSchedule is an IScheduleTemplate, whose Schedule property points back to an
        /// IObjectSchedule.
        /// </summary>
        IScheduleTemplate ConditionSchedule { get; }

        List<IScheduleConditionParameterValue> ConditionParameters { get; }

        bool IsContitionSchedule { get; }

      
    }
}
