namespace QUARATOR.Address
{
    using QUARATOR.Common;

    /// <summary>
    /// All calendars of T19, the choice list of the schedule types.
    /// </summary>
    [RReadCollection("CALENDAR.GetCalendarsCRS", AutoAddErrorParam = false, ThisOnly = true)]
    public class RCalendarsCollection : RBaseObjectCollection<RCalendar>
    {
    }
}
