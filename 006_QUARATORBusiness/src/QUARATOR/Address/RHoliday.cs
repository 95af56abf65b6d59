namespace QUARATOR.Address
{
    using System.Data;
    using QUARATOR.Common;

    /// <summary>
    /// A holiday that comes back every year on the same day of a month. With ApplyToCalendars the
    /// save and the delete are carried over to the dates of the calendars.
    /// </summary>
    [RLoadProcedure("CALENDAR.GetHoliday", ThisOnly = true)]
    [RSavedProcedure("CALENDAR.SaveHoliday", ThisOnly = true, CallLoad = false)]
    [RDeleteProcedure("CALENDAR.DeleteHoliday")]
    [RSavedClassProperty("T81HLID", "p_nHLID", "ID", DeleteName = "p_nHLID",
                                                     SavedDirection = ParameterDirection.InputOutput,
                                                     SavedOraType = DbParameterType.VDECIMAL)]
    [RSavedClassProperty("T81NAME", "p_sNAME", "Name")]
    [RSavedClassProperty("", "p_bNew", "New", SavedDirection = ParameterDirection.Input,
                                              SavedOraType = DbParameterType.VOR70Bool)]
    public class RHoliday : RObject
    {
        private int m_Day = 1;
        private RMonth m_Month = RMonth.January;
        private bool m_ApplyToCalendars;

        [RSavedProperty("T81DAY", "p_nDAY")]
        public int Day
        {
            get
            {
                CheckLoad();
                return m_Day;
            }
            set
            {
                m_Day = value;
                RaisePropertyChanged(() => Day);
            }
        }

        [RSavedProperty("T81MONTH", "p_nMONTH")]
        public RMonth Month
        {
            get
            {
                CheckLoad();
                return m_Month;
            }
            set
            {
                m_Month = value;
                RaisePropertyChanged(() => Month);
            }
        }

        [RSavedProperty("", "p_bApplyToCalendars", DeleteName = "p_bApplyToCalendars", SavedOraType = DbParameterType.VOR70Bool)]
        public bool ApplyToCalendars
        {
            get { return m_ApplyToCalendars; }
            set { m_ApplyToCalendars = value; }
        }

        /// <summary>
        /// The day exists in the month of any year, 29 February included.
        /// </summary>
        public bool IsDayOfMonth
        {
            get { return (int)Month >= 1 && (int)Month <= 12 && Day >= 1 && Day <= System.DateTime.DaysInMonth(2000, (int)Month); }
        }
    }
}
