using System;

namespace QUARATOR.Business.Schedule
{
    /// <summary>
    /// Типы параметров для условных графиков
    /// </summary>
    public enum RScheduleConditionParameterTypes : int
    {
        /// <summary>
        /// A parameter that takes one of the values listed for it.
        /// </summary>
        ValueList = 0,
        Number = 1,
        Date = 2,
        String = 3
    }
}
