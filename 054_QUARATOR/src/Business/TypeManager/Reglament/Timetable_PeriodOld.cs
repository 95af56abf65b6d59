#region

using System;
using QUARATOR.Core;

#endregion

namespace QUARATOR.Business.TypeManager.Reglament
{
    /// <summary>
    /// Параметр расписания для типового регламента 
    /// </summary>
	class Timetable_PeriodOld : Timetable
	{
		#region Множественные параметры последовательного расписания
		#region ((PeriodCount ) M-е  раз в ((Period)) PeriodType
		#region M - The PeriodCount
        /// <summary>
        /// Количество периода
        /// </summary>
        /// <value>The period count.</value>
        public int PeriodCount
		{
			get { return m_PeriodCount; }
			set { m_PeriodCount = value; }
		}
		private int m_PeriodCount;
		#endregion

		#region Period - period type
		public PeriodType Period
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
        int TimesInPeriod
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
        /// Initializes an <see cref="Timetable_PeriodOld"/> instance.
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
        internal Timetable_PeriodOld(int nN, int nM, int nL, int hourFrom, int minutesFrom, int secondsFrom, int hourTo, int minutesTo, int secondsTo)
		{
			// Only the time of day of DateFrom and DateTo is ever read; the date parts are
			// placeholders that keep the values valid DateTime instances.
			DateFrom = new DateTime(1900, 1, 1, hourFrom, minutesFrom, secondsFrom);
			DateTo = new DateTime(3000, 12, 31, hourTo, minutesTo, secondsTo);
			TimesInPeriod = nN;
			PeriodCount = nM;
			Period = (PeriodType)nL;
		}
		#endregion
		#region Методы расчета сдвигов расписания
        /// <summary>
        /// Gets the period in seconds.
        /// </summary>
        /// <param name="period">The period.</param>
        /// <returns></returns>
        int GetPeriodInSeconds(PeriodType period)
		{
			return GetPeriodInMinutes(period) * 60; 
		}

        public override DateTime GetNextDate(DateTime originDate, bool firstTry)
        {
            DateTime cutoffFromDate, cutoffToDate;
            return GetNextDate(originDate, firstTry, out cutoffFromDate, out cutoffToDate);
        }

        /// <summary>
        /// Determines the next date.
        /// </summary>
        /// <param name="originDate">The origin date.</param>
        /// <returns></returns>
        public DateTime GetNextDate(DateTime originDate, bool firstTry, out DateTime cutoffFromDate, out DateTime cutoffToDate)
		{
			DateTime dateResult = originDate;
			bool bBound = false;
			if (!firstTry)
			{
				// On a first try the origin itself is tested against the window; later tries step
				// forward by one interval.
				dateResult = originDate.AddSeconds(PeriodInSeconds);
			}
			cutoffFromDate = new DateTime(dateResult.Year, dateResult.Month,
				dateResult.Day, DateFrom.Hour, DateFrom.Minute, DateFrom.Second);
			cutoffToDate = new DateTime(dateResult.Year, dateResult.Month,
				dateResult.Day, DateTo.Hour, DateTo.Minute, DateTo.Second);
			// A window whose end time is earlier than its start time runs past midnight, so the
			// end is moved to the next day.
			if (cutoffFromDate > cutoffToDate)
			{
				cutoffToDate = cutoffToDate.AddDays(1);
				bBound = true;
				// A time after midnight may still be inside the window that began the previous day.
				if (dateResult <= cutoffToDate.AddDays(-1))
				{
					cutoffFromDate = cutoffFromDate.AddDays(-1);
					cutoffToDate = cutoffToDate.AddDays(-1);
				}
			}

			if (dateResult < cutoffFromDate)
			{
				dateResult = cutoffFromDate;
			}
			else if (dateResult > cutoffToDate)
			{
				// For a window that runs past midnight, the date is not moved to the next day
				// here. The recursive call instead rebuilds the window from the result's own date.
				if (!bBound)
				{
					dateResult = dateResult.AddDays(1);
					dateResult = dateResult.Trunc();
				}
				// This recursion stops because the result is then either inside the window or at
				// the start of its day.
				dateResult = GetNextDate(dateResult, true, out cutoffFromDate, out cutoffToDate);
			}

			return dateResult;
		}

        /// <summary>
        /// Gets the period in seconds.
        /// </summary>
        /// <value>The period in seconds.</value>
        public int PeriodInSeconds
		{
			get
			{
				// Integer arithmetic truncates the result. For example, 1 period of 60 minutes run
				// 7 times gives 3600 / 7 = 514 seconds. A TimesInPeriod of zero throws
				// DivideByZeroException.
				return PeriodCount * GetPeriodInSeconds( Period) / TimesInPeriod;
			}
		}
		#endregion	
	}
}
