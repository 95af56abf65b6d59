/*
 * Periodic timetable that spreads Frequency runs over PeriodsCount periods of PeriodType, with
 * each run kept inside a daily window taken from the hours and minutes of DateFrom and DateTo.
 * GetNextDate moves the origin forward by one share of the period span, unless firstTry is set,
 * and GetNearestDate then snaps the result into the window.
 */
#region

using System;
using QUARATOR.Core;

#endregion

namespace QUARATOR.Business.TypeManager.Reglament
{
    /// <summary>
    /// Параметр расписания для типового регламента 
    /// </summary>
    public class Timetable_Period : Timetable
    {
        #region Множественные параметры последовательного расписания

        #region ((PeriodCount ) M-е  раз в ((Period)) PeriodType

        #region M - The PeriodsCount 
        /// <summary>
        /// Количество периода
        /// </summary>
        /// <value>The period count.</value>
        public int PeriodsCount 
        {
            get { return m_PeriodCount; }
            set { m_PeriodCount = value; }
        }
        private int m_PeriodCount;
        #endregion

        #region Period - period type
        /// <summary>
        /// Тип периода
        /// </summary>
        /// <value>The period.</value>
        public PeriodType PeriodType
        {
            get { return m_Period; }
            set { m_Period = value; }
        }
        private PeriodType m_Period;
        #endregion

        #endregion

        #region ((TimesInPeriod)) in ((PeriodCount)) of ((Period))

        #region N - количество выполнений в периоде TimesInPeriod
        /// <summary>
        /// Количество выполнений в периоде
        /// </summary>
        /// <value>The times in period.</value>
        int Frequency
        {
            get { return m_TimesInPeriod; }
            set { m_TimesInPeriod = value; }
        }
        private int m_TimesInPeriod;
        #endregion

        #endregion

        #endregion

        #region TimetableType
        public override TimetableType TimetableType
        {
            get { return TimetableType.Periodical; }
        }
        #endregion

        #region конструктор
        /// <summary>
        /// Initializes an <see cref="Timetable_Period"/> instance.
        /// </summary>
        /// <param name="nN">The n.</param>
        /// <param name="nM">The m.</param>
        /// <param name="nL">The l.</param>
        /// <param name="hourFrom">The hour from.</param>
        /// <param name="minutesFrom">The minutes from.</param>
        /// <param name="secondsFrom">The seconds from.</param>
        /// <param name="hourTo">The hour to.</param>
        /// <param name="minutesTo">The minutes to.</param>
        /// <param name="secondsTo">The seconds to.</param>
        internal Timetable_Period(int nN, int nM, int nL, int hourFrom, int minutesFrom, int secondsFrom, int hourTo, int minutesTo, int secondsTo)
        {
            // GetNearestDate reads only the hour and minute of DateFrom and DateTo; their date
            // parts and seconds are not used there.
            DateFrom = new DateTime(1900, 1, 1, hourFrom, minutesFrom, secondsFrom);
            DateTo = new DateTime(3000, 12, 31, hourTo, minutesTo, secondsTo);
            Frequency = nN;
            PeriodsCount = nM;
            PeriodType = (PeriodType)nL;
        }
        #endregion
        #region Методы расчета сдвигов расписания

        public override DateTime GetNextDate(DateTime originDate, bool firstTry)
        {
            DateTime dateResult = originDate;
            if (!firstTry)
            {
                // Вычислим длительность интервала
                DateTime sDateTemp = Add(originDate, this.PeriodType, PeriodsCount);
                TimeSpan tsInterval = sDateTemp - originDate;
                // Example: if Add moves a date by one day, PeriodType Day, PeriodsCount 1 and
                // Frequency 4 give 86400 / 4 = 21600 seconds, so runs come six hours apart.
                // Convert.ToInt32 rounds the double to the nearest integer, and a Frequency of 0
                // gives an infinite quotient, which Convert.ToInt32 rejects with
                // OverflowException.
                int nIntervalSecondsCount = Convert.ToInt32(tsInterval.TotalSeconds / Frequency);
                dateResult = originDate.AddSeconds(nIntervalSecondsCount);
            }
            return GetNearestDate(dateResult);
        }

        /// <summary>
        /// Builds that day's window from midnight: it starts at the From hour and minute and ends
        /// at the To hour and minute, on the next day when the window crosses midnight. A time
        /// before the start but after the previous day's end moves to the start, and a time after
        /// the end moves to the next day's start. Anything else is returned unchanged. With a
        /// 09:00–18:00 window, 02:00 becomes 09:00 and 20:00 becomes 09:00 next day; with
        /// 22:00–06:00, 03:00 stays and 10:00 becomes 22:00.
        /// </summary>
        private DateTime GetNearestDate(DateTime currentDate)
        {
            DateTime dateResult = currentDate;
            DateTime dateTemp = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day);
            int nDateFromHour, nDateFromSecond, nDateToHour, nDateToSecond;
            DateTime dateToOnDayTemp;
            DateTime cutoffFromDate = DateFrom;
            nDateFromHour = cutoffFromDate.Hour;
            nDateFromSecond = cutoffFromDate.Minute;
            DateTime cutoffToDate = DateTo;
            nDateToHour = cutoffToDate.Hour;
            nDateToSecond = DateTo.Minute;
            // A To hour below the From hour marks a window that crosses midnight, so its end is
            // pushed into the next day, for example 6 becomes 30.
            if (nDateToHour < nDateFromHour)
            {
                nDateToHour += 24;
            }
            // dateTemp is midnight, so its Hour and Minute are 0 and the Math.Max terms reduce to
            // the configured hour and minute.
            dateToOnDayTemp = dateTemp.AddHours(Math.Max(0, nDateToHour - dateTemp.Hour));
            dateToOnDayTemp = dateToOnDayTemp.AddMinutes(Math.Max(0, nDateToSecond - dateToOnDayTemp.Minute));
            dateTemp = dateTemp.AddHours(Math.Max(0, nDateFromHour - dateTemp.Hour));
            dateTemp = dateTemp.AddMinutes(Math.Max(0, nDateFromSecond - dateTemp.Minute));
            if (dateResult < dateTemp && dateResult > dateToOnDayTemp.AddDays(-1))
            {
                dateResult = dateTemp;
            }
            else if (dateResult > dateToOnDayTemp)
            {
                dateResult = dateTemp.AddDays(1);
            }
            return dateResult;
        }

        #endregion
    }
}
