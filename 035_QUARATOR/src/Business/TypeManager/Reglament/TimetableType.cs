namespace QUARATOR.Business.TypeManager.Reglament
{
    /// <summary>
    /// Типы временнОго интервала действия регламента формирования итогов за период.
    /// </summary>
    public enum TimetableType : int
    {
        /// <summary>
        /// Периодический.
        /// </summary>
        Periodical = 0,
        /// <summary>
        /// Относительный по дате.
        /// </summary>
        RelationalDate = 1,
        /// <summary>
        /// Дата.
        /// </summary>
        Date = 2
    }
}
