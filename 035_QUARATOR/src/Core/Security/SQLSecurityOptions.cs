using System;

namespace QUARATOR.Core.Security
{
    /// <summary>
    /// Представляет перечисление опций обфуцирования SQL запросов.
    /// </summary>
    [Flags]
    public enum SQLSecurityOptions
    {
        /// <summary>
        /// Nothing in the SQL text is hidden.
        /// </summary>
        None = 0,
        /// <summary>
        /// Bit 1: parameter values are hidden.
        /// </summary>
        HideParameterValues = 1,
        /// <summary>
        /// Bit 2: the service name is hidden.
        /// </summary>
        HideServiceName = 2,
        /// <summary>
        /// Both bits together (1 | 2 = 3), so testing a value with HasFlag for either single option
        /// is also true for HideAll.
        /// </summary>
        HideAll = HideParameterValues | HideServiceName,

        // Other names of the same options, as the commands use them
        Default = None,
        HideParameterValue = HideParameterValues,
        HideSQLText = HideServiceName,
        ValueMaskingAndSqlHiding = HideAll,
        IgnoreAll = HideAll
    }
}
