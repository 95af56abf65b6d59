using System;

namespace QUARATOR.TypeManager.DALDAVEL.Metric
{
    /// <summary>
    /// Zero means no source is chosen, so a default-initialized field reads as None.
    /// </summary>
    public enum SignValueSourceType
    {
        /// <summary>
        /// Не выбран
        /// </summary>
        None = 0,
        /// <summary>
        /// Поле объекта
        /// </summary>
        Object = 1,
        /// <summary>
        /// Фиксированное доп. свойством значение
        /// </summary>
        User = 2
    }
}
