using System;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
    /// <summary>
    /// Рабочий период.
    /// Состоит из ID (должен совпадать с ID графика, к которому будет привязан), ссылки на график, начального и конечного дня
    /// (должен выполняться: начальный день меньше или равен конечному дню по своему порядковому значению из перечисления RWeekDays),
    /// время начала рабочего перида тоже DateTime, но часы и минуты не должны содержать значения отличные от 0
     /// </summary>
    public interface IScheduleRange : IObject
    {
        decimal ScheduleID { get; }

        IScheduleType ScheduleType { get; }

        /// <summary>
        /// Day order follows RWeekDays, Monday 1 to Sunday 7. System.DayOfWeek numbers Sunday 0, so
        /// convert before comparing with it.
        /// </summary>
        RWeekDays StartRangeDay { get; }

        RWeekDays FinishRangeDay { get; }

        DateTime? BeginTime { get; }

        DateTime? EndTime { get; }
    }
}
