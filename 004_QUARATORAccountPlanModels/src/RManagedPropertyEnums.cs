using QUARATOR.ViewModel.Core;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.AccountPlan.Models
{
    /// <summary>
    /// Активный, пассивный 
    /// </summary>
    public enum ActivePassiveStates
    {
        /// <summary>
        /// Не определен
        /// </summary>
        [DisplayString("Не определено")]
        None = 0,
        /// <summary>
        /// Display strings are the texts shown on screen.
        /// </summary>
        [DisplayString("Активный")]
        Active = 1,
        [DisplayString("Пассивный")]
        Passive = 2
    }

    /// <summary>
    /// Unit of a period length, day or year; Unknwon when no unit is set.
    /// </summary>
    public enum RPeriodMeasure
    {
        Unknwon = 0,
        [DisplayString("дни")]
        Day = 1,
        [DisplayString("года")]
        Year = 2,
    }

    /// <summary>
    /// Резидентность
    /// </summary>
    public enum RRezidentStatusCoaAccount
    {
        /// <summary>
        /// Не определен
        /// </summary>
        [DisplayString("Не определено")]
        None = 0,
        /// <summary>
        /// Account limited to residents. None means residency is not restricted.
        /// </summary>
        [DisplayString("Только для резидентов")]
        RezidentOnly = 1,
        /// <summary>
        /// Account limited to non-residents.
        /// </summary>
        [DisplayString("Только для нерезидентов")]
        NotRezidentOnly = 2
    }

    /// <summary>
    /// Режим вычисления
    /// </summary>
    public enum ManagedTimeModes
    {
        /// <summary>
        /// В реальном времени
        /// </summary>
        [DisplayString("В реальном времени")]
        InRealTime = 0,
        /// <summary>
        /// При смене опердня
        /// </summary>
        [DisplayString("При смене опердня")]
        InEndOperDay = 1,
        /// <summary>
        /// В указанный день
        /// </summary>
        [DisplayString("В указанный день")]
        InSpecifiedDay = 2,
        /// <summary>
        /// По требованию
        /// </summary>
        [DisplayString("По требованию")]
        Manual = 3
    }
}
