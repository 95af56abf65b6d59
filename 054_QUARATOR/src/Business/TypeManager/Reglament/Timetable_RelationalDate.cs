/*
 * Timetable that runs once in each PeriodType period, at the position given by
 * RelationalPeriodCount units of RelationalPeriodType counted from the start of the year, inside a
 * daily From–To window. GetNextDate steps one PeriodType forward from the origin unless firstTry
 * is set. GetNearestDate then finds the period that contains that date and places the run at the
 * window start on that period's first day.
 */
#region

using System;
using QUARATOR.Core;

#endregion

namespace QUARATOR.Business.TypeManager.Reglament
{
    /// <summary>
    ///     Параметр расписания для типового регламента
    /// </summary>
    public class Timetable_RelationalDate : Timetable
    {
        #region Задание ежегодной/ежемесячной операции до определенного положения периода операции

        #region Relational Period - второй тип периода

        public PeriodType RelationalPeriodType { get; private set; }

        #endregion

        #region Relational Period Count - сколько положений периода операции будет введено

        public int RelationalPeriodCount { get; private set; }

        #endregion

        #region Period - period type

        public PeriodType PeriodType { get; private set; }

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
        /// Initializes an <see cref="Timetable_RelationalDate"/> instance.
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
        internal Timetable_RelationalDate(int nN, int nM, int nL, int hourFrom, int minutesFrom, int secondsFrom, int hourTo, int minutesTo, int secondsTo)
        {
            // nN is the relational count, nM the relational period type and nL the main period
            // type; only the hour and minute of DateFrom and DateTo are read later.
            DateFrom = new DateTime(1900, 1, 1, hourFrom, minutesFrom, secondsFrom);
            DateTo = new DateTime(3000, 12, 31, hourTo, minutesTo, secondsTo);
            RelationalPeriodCount = nN;
            RelationalPeriodType = (PeriodType)nM;
            PeriodType = (PeriodType)nL;
        }
        #endregion

        #region Методы расчета следующих положений периода операции
        public override DateTime GetNextDate(DateTime originDate, bool firstTry)
        {
            DateTime dbeginDate = originDate;
            if (!firstTry)
            {
                dbeginDate = Add(originDate, this.PeriodType);
            }
            return GetNearestDate(dbeginDate);
        }

        /// <summary>
        /// Period starts begin at Add(start of year, RelationalPeriodType, RelationalPeriodCount -
        /// 1) and repeat every PeriodType. If Add steps by whole units, Day with count 3 and
        /// PeriodType Month give starts on the 3rd of each month. A date on the 10th then falls in
        /// the period from the 3rd, after that day's window, so the result is the From time on the
        /// 3rd of the next month.
        /// </summary>
        private DateTime GetNearestDate(DateTime currentDate)
        {
            bool bNotFond = true;

            DateTime dateResult = currentDate;

            DateTime dBeginYear = new DateTime(currentDate.Year, 1, 1);
            DateTime dTestDateTime = Add(dBeginYear, RelationalPeriodType, RelationalPeriodCount - 1);

            // Before the first period start, the nearest date lies in the first period.
            if (dTestDateTime > currentDate)
            {
                currentDate = dTestDateTime;
            }

            PeriodType ptPeriod = PeriodType;
            // The loop walks forward period by period until one contains currentDate. It does not
            // end if Add does not advance the date.
            while (bNotFond)
            {
                DateTime dEndTestDateTime = Add(dTestDateTime, ptPeriod);
                // The window is built on the first day of the found period, not on currentDate's
                // own day.
                if (dTestDateTime <= currentDate && currentDate < dEndTestDateTime)
                {
                    dateResult = currentDate;

                    int nHourFrom, nMinuteFrom, nHourTo, nMinuteTo;
                    
                    DateTime dateFrom = DateFrom;
                    nHourFrom = dateFrom.Hour;
                    nMinuteFrom = dateFrom.Minute;
                    
                    DateTime dateTo = DateTo;
                    nHourTo = dateTo.Hour;
                    nMinuteTo = dateTo.Minute;
                    if (nHourTo < nHourFrom)
                    {
                        nHourTo += 24;
                    }
                    // When the period start lies at midnight, its Hour and Minute are 0 and these
                    // terms reduce to the configured hour and minute; with a later start time,
                    // only the part still missing is added.
                    DateTime dtimes = dTestDateTime.AddHours(Math.Max(0, nHourFrom - dTestDateTime.Hour));
                    dtimes = dtimes.AddMinutes(Math.Max(0, nMinuteFrom - dtimes.Minute));

                    DateTime dateEndTestDateTime = dTestDateTime.AddHours(Math.Max(0, nHourTo - dTestDateTime.Hour));
                    dateEndTestDateTime = dateEndTestDateTime.AddMinutes(Math.Max(0, nMinuteTo - dateEndTestDateTime.Minute));
                    // Before the window the run moves to the window start; after the window end it
                    // moves to the next period's start at the From time; inside the window
                    // currentDate is kept.
                    if (dateResult < dtimes)
                    {
                        dateResult = dtimes;
                    }
                    else if (dateResult > dateEndTestDateTime)
                    {
                        dTestDateTime = Add(dTestDateTime, ptPeriod);

                        dtimes = dTestDateTime.AddHours(Math.Max(0, nHourFrom - dTestDateTime.Hour));
                        dtimes = dtimes.AddMinutes(Math.Max(0, nMinuteFrom - dtimes.Minute));
                        dateResult = dtimes;
                    }
                    bNotFond = false;
                }
                else
                {
                    dTestDateTime = dEndTestDateTime;
                }
            }
            return dateResult;
        }
        #endregion
    }
}
