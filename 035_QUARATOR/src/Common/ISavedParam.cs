using System;

namespace QUARATOR.Common
{
    /// <summary>
    /// Параметры вызываемой хранимой процедуры
    /// </summary>
    public interface ISavedParam : IOraParamDefinition
    {
        /// <summary>
        /// Type used to pass the value over the transport (see TransportTypes). This is separate
        /// from OraType.
        /// </summary>
        TransportTypes TransportType { get; }
        /// <summary>
        /// Фактическое значение параметра
        /// </summary>
        object Value { get; set; }
        /// <summary>
        /// Тип BindVariables ODP
        /// </summary>
        Type TypeVal { get; set; }
        /// <summary>
        /// Выходной ли это параметр
        /// </summary>
        bool IsOutput { get; }
    }
}
