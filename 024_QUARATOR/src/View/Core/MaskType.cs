namespace QUARATOR.View.Core
{
    /// <summary>
    /// Тип математической маски
    /// </summary>
    public enum MaskType
    {
        /// <summary>
        /// Целое число 
        /// </summary>
        Integer,
        /// <summary>
        /// Вещественное число
        /// </summary>
        Decimal,
    }
}
