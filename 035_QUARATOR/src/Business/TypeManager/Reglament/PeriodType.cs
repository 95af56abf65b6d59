namespace QUARATOR.Business.TypeManager.Reglament
{
    /// <summary>
    /// Типы периодичности.
    /// </summary>
    public enum PeriodType : int
    {
        /// <summary>
        /// Час.
        /// </summary>
        HOUR = 1,
        /// <summary>
        /// День.
        /// </summary>
        DAY = 2,
        /// <summary>
        /// Неделя.
        /// </summary>
        WEEK = 3,
        /// <summary>
        /// Декада.
        /// </summary>
        DECADE = 4,
        /// <summary>
        /// Месяц.
        /// </summary>
        MONTH = 5,
        /// <summary>
        /// Квартал.
        /// </summary>
        QUARTER = 6,
        /// <summary>
        /// Полугодие.
        /// </summary>
        HALFYEAR = 7,
        /// <summary>
        /// Год.
        /// </summary>
        YEAR = 8,

        // The same periods under the names the older timetables use
        Hour = HOUR, Day = DAY, Week = WEEK, Dekad = DECADE, Month = MONTH, Quarter = QUARTER, HalfYear = HALFYEAR, Year = YEAR
    }
}
