using System;
using System.Globalization;

namespace QUARATOR.Business.TypeManager.Reglament
{
    /// <summary>
    /// Расписание типового регламента: окно времени суток (DateFrom - DateTo) и правило, по
    /// которому считается следующая дата запуска.
    /// Хранится строкой "тип;N;M;L;ЧЧ:ММ:СС;ЧЧ:ММ:СС", где тип - TimetableType, N, M, L -
    /// параметры расписания (для периодического: число запусков в периоде, число периодов,
    /// тип периода; для относительной даты: номер положения, тип положения, тип периода),
    /// затем начало и конец окна.
    /// </summary>
    public abstract class Timetable
    {
        /// <summary>
        /// Начало окна запуска (используется только время суток)
        /// </summary>
        public DateTime DateFrom { get; protected set; }

        /// <summary>
        /// Конец окна запуска (используется только время суток)
        /// </summary>
        public DateTime DateTo { get; protected set; }

        public abstract TimetableType TimetableType { get; }

        /// <summary>
        /// Ближайшая дата запуска не раньше originDate; firstTry - проверяется сама originDate,
        /// иначе - следующий по расписанию запуск.
        /// </summary>
        public abstract DateTime GetNextDate(DateTime originDate, bool firstTry);

        /// <summary>
        /// Сдвигает дату на count периодов.
        /// </summary>
        public static DateTime Add(DateTime date, PeriodType period, int count = 1)
        {
            switch (period)
            {
                case PeriodType.HOUR:
                    return date.AddHours(count);
                case PeriodType.DAY:
                    return date.AddDays(count);
                case PeriodType.WEEK:
                    return date.AddDays(7 * count);
                case PeriodType.DECADE:
                    return date.AddDays(10 * count);
                case PeriodType.MONTH:
                    return date.AddMonths(count);
                case PeriodType.QUARTER:
                    return date.AddMonths(3 * count);
                case PeriodType.HALFYEAR:
                    return date.AddMonths(6 * count);
                case PeriodType.YEAR:
                    return date.AddYears(count);
                default:
                    throw new ArgumentOutOfRangeException("period", period, "Неизвестный тип периода");
            }
        }

        /// <summary>
        /// Длительность периода в минутах (месяц - 30 дней).
        /// </summary>
        protected static int GetPeriodInMinutes(PeriodType period)
        {
            switch (period)
            {
                case PeriodType.HOUR:
                    return 60;
                case PeriodType.DAY:
                    return 24 * 60;
                case PeriodType.WEEK:
                    return 7 * 24 * 60;
                case PeriodType.DECADE:
                    return 10 * 24 * 60;
                case PeriodType.MONTH:
                    return 30 * 24 * 60;
                case PeriodType.QUARTER:
                    return 3 * 30 * 24 * 60;
                case PeriodType.HALFYEAR:
                    return 6 * 30 * 24 * 60;
                case PeriodType.YEAR:
                    return 365 * 24 * 60;
                default:
                    throw new ArgumentOutOfRangeException("period", period, "Неизвестный тип периода");
            }
        }

        /// <summary>
        /// Разбирает хранимую строку расписания.
        /// </summary>
        public static Timetable GetTimetable(string description)
        {
            string[] parts = description.Split(';');
            if (parts.Length != 6)
                throw new FormatException("Неверное описание расписания: " + description);
            int type = int.Parse(parts[0].Trim(), CultureInfo.InvariantCulture);
            int n = int.Parse(parts[1].Trim(), CultureInfo.InvariantCulture);
            int m = int.Parse(parts[2].Trim(), CultureInfo.InvariantCulture);
            int l = int.Parse(parts[3].Trim(), CultureInfo.InvariantCulture);
            TimeSpan from = TimeSpan.Parse(parts[4].Trim(), CultureInfo.InvariantCulture);
            TimeSpan to = TimeSpan.Parse(parts[5].Trim(), CultureInfo.InvariantCulture);
            switch ((TimetableType)type)
            {
                case TimetableType.Periodical:
                    return new Timetable_Period(n, m, l, from.Hours, from.Minutes, from.Seconds, to.Hours, to.Minutes, to.Seconds);
                case TimetableType.RelationalDate:
                    return new Timetable_RelationalDate(n, m, l, from.Hours, from.Minutes, from.Seconds, to.Hours, to.Minutes, to.Seconds);
                default:
                    throw new FormatException("Неизвестный тип расписания: " + description);
            }
        }
    }
}
