namespace QUARATOR.Address
{
    using System.Linq;
    using QUARATOR.Common;

    /// <summary>
    /// The list of the yearly holidays, edited as a whole.
    /// </summary>
    [RReadCollection("CALENDAR.GetHolidaysCRS", AutoAddErrorParam = false, ThisOnly = true)]
    public class RHolidaysCollection : RBaseObjectCollection<RHoliday>
    {
        private bool m_ApplyToCalendars;

        /// <summary>
        /// Carried to every holiday of the list, and to those added later.
        /// </summary>
        [RNonServiceProperty]
        public bool ApplyToCalendars
        {
            get { return m_ApplyToCalendars; }
            set
            {
                m_ApplyToCalendars = value;
                foreach (RHoliday holiday in this)
                {
                    holiday.ApplyToCalendars = value;
                }
            }
        }

        protected override void InsertItem(int index, RHoliday item)
        {
            item.ApplyToCalendars = m_ApplyToCalendars;
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Every holiday falls on a day that its month has.
        /// </summary>
        public bool CheckDayAndMonth()
        {
            return this.All(holiday => holiday.IsDayOfMonth);
        }

        /// <summary>
        /// No two holidays fall on the same day of the same month.
        /// </summary>
        public bool CheckForNoDoubles()
        {
            return this.GroupBy(holiday => new { holiday.Day, holiday.Month }).All(group => group.Count() == 1);
        }
    }
}
