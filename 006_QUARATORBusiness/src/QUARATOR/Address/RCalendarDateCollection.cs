namespace QUARATOR.Address
{
    using System.Data;
    using QUARATOR.Common;

    /// <summary>
    /// The dates of one calendar, read by the calendar's ID; each row becomes an RCalendarDate of that calendar.
    /// </summary>
    [RReadCollection("CALENDAR.GetCalendarDatesCRS", AutoAddErrorParam = false, ThisOnly = true)]
    public class RCalendarDateCollection : RBaseObjectCollection<RCalendarDate>
    {
        private readonly RCalendar m_Calendar;

        public RCalendarDateCollection(RCalendar calendar)
        {
            m_Calendar = calendar;
        }

        [RServiceProperty("p_nCAID")]
        public decimal CalendarID
        {
            get { return m_Calendar.ID; }
        }

        [RNonServiceProperty]
        public RCalendar Calendar
        {
            get { return m_Calendar; }
        }

        protected override RCalendarDate CreateObject(IDataRecord reader)
        {
            var item = new RCalendarDate(m_Calendar);
            item.Load(reader);
            return item;
        }
    }
}
