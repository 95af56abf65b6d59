/*
 * Holds one dated entry of a calendar and lets the base object load, save and delete it through
 * the CALENDAR procedures, with the calendar's ID, the date and the kind as inputs to all three
 * calls. The calendar reference is set once at construction, while Date and DateKind stay editable
 * and announce each change.
 */
namespace QUARATOR.Address
{
    using System;
    using System.Data;
    using QUARATOR.Common;

    /// <summary>
    /// A date of a calendar with its kind (14 marks a day off), stored in T82 under the calendar's
    /// ID. It is found by calendar, date and kind, so a missing entry raises RDBNotFoundException on Load.
    /// </summary>
    [RLoadProcedure("CALENDAR.GetCalendarDate", ThisOnly = true)]
    [RSavedProcedure("CALENDAR.SaveCalendarDate", ThisOnly = true, CallLoad = false)]
    [RDeleteProcedure("CALENDAR.DeleteCalendarDate")]
    public class RCalendarDate : RBaseObject
    {
        /// <summary>
        /// Readonly, so a date never moves to another calendar; CalendarID reads this calendar's ID
        /// on each call.
        /// </summary>
        private readonly RCalendar m_Calendar;
        private DateTime m_Date;
        private int m_DateKind;

        public RCalendarDate(RCalendar calendar)
        {
            m_Calendar = calendar;
        }

        /// <summary>
        /// Sets the fields directly, so unlike the setters it raises no property change.
        /// </summary>
        public RCalendarDate(DateTime date, int dateKind, RCalendar calendar)
            : this(calendar)
        {
            m_Date = date;
            m_DateKind = dateKind;
        }

        public RCalendar Calendar
        {
            get { return m_Calendar; }
        }

        [RSavedProperty("p_nCAID", "p_nCAID", LoadDirection = ParameterDirection.Input, DeleteName = "p_nCAID")]
        public decimal CalendarID
        {
            // A date built with a null calendar sends 0 as p_nCAID.
            get { return m_Calendar == null ? 0 : m_Calendar.ID; }
        }

        [RSavedProperty("p_dtDATE", "p_dtDATE", LoadDirection = ParameterDirection.Input, DeleteName = "p_dtDATE")]
        [RSavedProperty("T82DATE", "")]
        public DateTime Date
        {
            get { return m_Date; }
            set
            {
                m_Date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        [RSavedProperty("p_nKIND", "p_nKIND", LoadDirection = ParameterDirection.Input, DeleteName = "p_nKIND")]
        [RSavedProperty("T82KIND", "")]
        public int DateKind
        {
            get { return m_DateKind; }
            set
            {
                m_DateKind = value;
                RaisePropertyChanged(() => DateKind);
            }
        }
    }
}
