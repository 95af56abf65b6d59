/*
 * Weekdays numbered Monday = 1 through Sunday = 7, each with a Russian display string.
 */
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Schedule
{
    /// <summary>
    /// No member has the value 0, so default(RWeekDays) is not a named day.
    /// </summary>
    public enum RWeekDays
    {
        [DisplayString("Понедельник")]
        Monday = 1,
        [DisplayString("Вторник")]
        Tuesday = 2,
        [DisplayString("Среда")]
        Wednesday = 3,
        [DisplayString("Четверг")]
        Thursday = 4,
        [DisplayString("Пятница")]
        Friday = 5,
        [DisplayString("Суббота")]
        Saturday = 6,
        [DisplayString("Воскресенье")]
        Sunday = 7

    }
}
