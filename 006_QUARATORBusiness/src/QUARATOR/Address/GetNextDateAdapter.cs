namespace QUARATOR.Address
{
    using System;
    using System.Data;
    using QUARATOR.Common;

    /// <summary>
    /// Asks the database for the date that lies the given number of days of the given kind after
    /// the start date in a calendar; Date stays null when none comes back.
    /// </summary>
    [RServiceName("CALENDAR.GetNextDate", AutoAddErrorParam = false)]
    public class GetNextDateAdapter : RExecServiceAdapter
    {
        public GetNextDateAdapter(DateTime startDate, decimal calendarID, decimal days, int direction)
        {
            StartDate = startDate;
            CalendarID = calendarID;
            Days = days;
            Direction = direction;
        }

        [RServiceProperty("p_dtStart")]
        public DateTime StartDate { get; private set; }

        [RServiceProperty("p_nCAID")]
        public decimal CalendarID { get; private set; }

        [RServiceProperty("p_nDays")]
        public decimal Days { get; private set; }

        [RServiceProperty("p_nDirection")]
        public int Direction { get; private set; }

        [RServiceProperty("Result", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Date)]
        public DateTime? Date { get; set; }
    }
}
