/*
 * Conditional-schedule parameter contract: a name and short name, a type from
 * RScheduleConditionParameterTypes, a string-keyed dictionary of values and a HasValues flag.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
    /// <summary>
    /// Параметр условного расписания.
    /// Используется объектом IScheduleTemplate.
    /// </summary>
    public interface IScheduleConditionParameter : IBaseObject
    {
        string Name { get; }

        string ShotName { get; }

        RScheduleConditionParameterTypes Type { get; }

        Dictionary<string, string> Values { get; }

        bool HasValues { get; }
    }
}
