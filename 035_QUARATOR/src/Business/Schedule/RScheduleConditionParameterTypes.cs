using System;

namespace QUARATOR.Business.Schedule
{
    /// <summary>
    /// Типы параметров для условных графиков
    /// </summary>
    public enum RScheduleConditionParameterTypes : int
    {
        /// <summary>
        /// Values start at 1, so a zero value matches no named type.
        /// </summary>
        Number = 1,
        Date = 2,
        String = 3
    }
}
