namespace QUARATOR.Address
{
    using QUARATOR.Common;

    /// <summary>
    /// Reads the holidays (column T82DATE) of one calendar.
    /// </summary>
    [RReadCollection("CALENDAR.GetCalendarHolydaysCRS", AutoAddErrorParam = false)]
    public class RCalendarHolydaysAdapter : RCollectionServiceAdapter
    {
        public RCalendarHolydaysAdapter(decimal calendarID)
        {
            CalendarID = calendarID;
        }

        [RServiceProperty("p_nCAID")]
        public decimal CalendarID { get; private set; }
    }
}
