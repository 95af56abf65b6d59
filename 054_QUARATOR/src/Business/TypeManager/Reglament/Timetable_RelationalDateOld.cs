/*
 * Older relational-date timetable that computes the next run directly instead of walking periods.
 * It adds one Period length in minutes, truncates to the start of that Period, offsets by
 * RelationalPeriodCount - 1 units of RelationalPeriod and sets the From time. The public overload
 * also reports that day's window through its out parameters, and the override discards them.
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
	class Timetable_RelationalDateOld : Timetable
	{
        #region Задание ежегодной/ежемесячной операции до определенного положения периода операции

        #region Relational Period - второй тип периода
		public PeriodType RelationalPeriod
		{
			get; 
			private set;
		}
		#endregion

		#region Relational Period Count - сколько положений периода операции будет введено
		public int RelationalPeriodCount
		{
			get; 
			private set;
		}
		#endregion

		#region Period - period type
		public PeriodType Period
		{
			get; 
			private set;
		}
		#endregion

		#endregion

        #region TimetableType
        public override TimetableType TimetableType
        {
            get { return TimetableType.RelationalDate; }
        }
        #endregion

        #region конструктор
        /// <summary>
        /// Initializes an <see cref="Timetable_RelationalDateOld"/> instance.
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
        internal Timetable_RelationalDateOld(int nN, int nM, int nL, int hourFrom, int minutesFrom, int secondsFrom, int hourTo, int minutesTo, int secondsTo)
		{
			// nN is the relational count, nM the relational period type and nL the main period
			// type; only the time parts of DateFrom and DateTo are read later.
			DateFrom = new DateTime(1900, 1, 1, hourFrom, minutesFrom, secondsFrom);
			DateTo = new DateTime(3000, 12, 31, hourTo, minutesTo, secondsTo);
			RelationalPeriodCount = nN;
			RelationalPeriod = (PeriodType)nM;
			Period = (PeriodType)nL;
		}
		#endregion

		#region Методы расчета следующих положений периода операции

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
		    cutoffFromDate = DateTime.MaxValue;
			cutoffToDate = DateTime.MaxValue;
			// The shift runs whether firstTry is true or false; the step length comes from
			// GetPeriodInMinutes for Period.
			DateTime dateResult = originDate.AddMinutes(GetPeriodInMinutes(this.Period));
			// Необходимо отсечь лишнее. Т.е. чтобы обработать последний день месяца, например, достаточно установить просто следующие сутки
			dateResult = GetStartOfRelationDate(dateResult,this.Period);
			// Offsets from the period start by RelationalPeriodCount - 1 units, so a count of 1
			// keeps the start itself; Year and any value not listed add nothing. For example,
			// Period Month with RelationalPeriod Day and count 5 lands on the 5th of the month
			// reached after the shift.
			switch(RelationalPeriod)
			{
				case PeriodType.Hour:
					dateResult = dateResult.AddHours(RelationalPeriodCount-1);
					break;
				case PeriodType.Day:
					dateResult=dateResult.AddDays(RelationalPeriodCount - 1);
					break;
				case PeriodType.Week:
					dateResult=dateResult.AddDays((RelationalPeriodCount - 1) * 7);
					break;
				case PeriodType.Dekad:
					dateResult=dateResult.AddDays((RelationalPeriodCount - 1) * 10);
					break;
				case PeriodType.Month:
					dateResult=	dateResult.AddMonths(RelationalPeriodCount - 1);
					break;
				case PeriodType.Quarter:
					dateResult=	dateResult.AddMonths((RelationalPeriodCount - 1) * 3);
					break;
				case PeriodType.HalfYear:
					dateResult=	dateResult.AddMonths((RelationalPeriodCount - 1) * 6);
					break;
			}
			// Отсекаем время
			dateResult = new DateTime(dateResult.Year,dateResult.Month,dateResult.Day,DateFrom.Hour,DateFrom.Minute,DateFrom.Second);
            // The window runs from the From time to the To time on the result's day, ending on the
            // next day when the To time is earlier.
            cutoffFromDate = dateResult;
			cutoffToDate = new DateTime(dateResult.Year,dateResult.Month,dateResult.Day,DateTo.Hour,DateTo.Minute,DateTo.Second);
			if (cutoffToDate < cutoffFromDate)
			{
				cutoffToDate = cutoffToDate.AddDays(1);
			}
			return dateResult;
		}
		#endregion

        #region Получение начальной даты from

        /// <summary>
        /// Truncates date to the start of the period that contains it; a period type not listed
        /// returns the date unchanged.
        /// </summary>
        private DateTime GetStartOfRelationDate(DateTime date, PeriodType period)
		{
			DateTime dateResult = date;
			switch(period)
			{
				case PeriodType.Hour:
					dateResult = new DateTime(date.Year,date.Month,date.Day,date.Hour,0,0);
					break;
				case PeriodType.Day:
					dateResult = new DateTime(date.Year,date.Month,date.Day);
					break;
				// Monday-based week: a Wednesday, with DayOfWeek 3, moves back (3 + 6) % 7 = 2
				// days.
				case PeriodType.Week:
					// The week starts on Monday. For a Sunday, DayOfWeek is 0, so the date moves
					// back six days to the preceding Monday.
					dateResult = date.AddDays(-1*(((int)date.DayOfWeek+6)%7));
					dateResult = dateResult.Trunc();
					break;
				case PeriodType.Dekad:
					// Dekads start on the 1st, 11th and 21st, so the 15th maps to the 11th and the
					// 31st to the 21st.
					int day = date.Day < 11 ? 1 :
						date.Day < 21 ? 11 : 21;
					dateResult = new DateTime(date.Year,date.Month,day);
					break;
				case PeriodType.Month:
					dateResult = new DateTime(date.Year,date.Month,1);
					break;
				case PeriodType.Quarter:
					// Quarters start in months 1, 4, 7 and 10, so month 5 maps to month 4.
					int month = date.Month < 4 ? 1 :
						date.Month < 7 ? 4 :
						date.Month < 10 ? 7 : 10;
					dateResult = new DateTime(date.Year,month,1);
					break;
				case PeriodType.HalfYear:
					// Half-years start in months 1 and 7.
					month = date.Month < 7 ? 1 : 7;
					dateResult = new DateTime(date.Year,month,1);
					break;
				case PeriodType.Year:
					dateResult = new DateTime(date.Year,1,1);
					break;
			}
			return dateResult;
		}
		#endregion
	}
}
