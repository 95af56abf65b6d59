using QUARATOR.Business.Core;

namespace QUARATOR.Business.Schedule
{
    /// <summary>
    /// Значение параметра для условного графика.
    /// </summary>
    public interface IScheduleConditionParameterValue : IBaseObject
    {
        IScheduleConditionParameter Parameter { get; }

        /// <summary>
        /// Value is text whatever Parameter.Type is; it is the only writable member.
        /// </summary>
        string Value { get; set; }
    }
}
