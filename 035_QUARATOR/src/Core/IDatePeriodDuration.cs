using System.ComponentModel;
using QUARATOR.Collection;

namespace QUARATOR.Core
{
    /// <summary>
    /// Интерфейс периода.
    /// </summary>
    /// <remarks>
    /// Период - продолжительность. А не атрибут "дата от" и "дата до".
    /// </remarks>
	public interface IDatePeriodDuration:INotifyPropertyChanged
	{
        /// <summary>
        /// Тип периода.
        /// </summary>
		IStandardCollectionItem PeriodType {get;set;}
        /// <summary>
        /// Код типа периода.
        /// </summary>
		RPeriodCode PeriodTypeCode {get;set;}
        /// <summary>
        /// Количество периодов.
        /// </summary>
		decimal? NumberOfPeriods {get;set;}
        /// <summary>
        /// Количество дней.
        /// </summary>
		decimal? AdditionDays {get;set;}

    }
    /// <summary>
    /// Тип периода.
    /// </summary>
    public enum RPeriodCode
    {
        /// <summary>
        /// Not shown in the UI list. None (0) is the default value and means the period type is not
        /// set.
        /// </summary>
        [QUARATOR.ViewModel.Core.NoDisplay]
        None = 0,
        /// <summary>
        /// День.
        /// </summary>
        [QUARATOR.ViewModel.Core.DisplayString("День")]
        Day = 1,
        /// <summary>
        /// Неделя.
        /// </summary>
        [QUARATOR.ViewModel.Core.DisplayString("Неделя")]
        Week = 2,
        /// <summary>
        /// Декада.
        /// </summary>
        [QUARATOR.ViewModel.Core.DisplayString("Декада")]
        Decade = 3,
        /// <summary>
        /// Полмесяца.
        /// </summary>
        [QUARATOR.ViewModel.Core.DisplayString("Полмесяца")]
        Halfmonth = 4,
        /// <summary>
        /// Месяц.
        /// </summary>
        [QUARATOR.ViewModel.Core.DisplayString("Месяц")]
        Month = 5,
        /// <summary>
        /// Квартал.
        /// </summary>
        [QUARATOR.ViewModel.Core.DisplayString("Квартал")]
        Quarter = 6,
        /// <summary>
        /// Год.
        /// </summary>
        [QUARATOR.ViewModel.Core.DisplayString("Год")]
        Year = 7
    }
}
