namespace QUARATOR.Core
{
    /// <summary>
    /// Тип параметра
    /// </summary>
    public enum TypeOfParameter
    {
        /// <summary>
        /// Тип параметра неопределен
        /// </summary>
        Unknown,

        /// <summary>
        /// Строковый тип
        /// </summary>
        String,

        /// <summary>
        /// Номер
        /// </summary>
        Number,

        /// <summary>
        /// Дата и время
        /// </summary>
        DateTime,

        /// <summary>
        /// Логический тип
        /// </summary>
        Boolean,

        /// <summary>
        /// Является объектом
        /// </summary>
        Object
    }
}
