/*
 * One-way converter that shows an RWeekDays value as the name returned by
 * RScheduleRange.GetWeekDayName. A null value becomes an empty string.
 */
using System;

using QUARATOR.Business.Schedule;
using System.Windows.Data;
using System.Globalization;

namespace QUARATOR.Address.DALDAVEL
{
    /// <summary>
    /// Класс-конвертер для преобразования дней недели RWeekDays в строку
    /// </summary>
    public class RWeekDayToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;
            if (value != null)
            {
                // Unboxing requires an RWeekDays value; any other type throws
                // InvalidCastException.
                RWeekDays objWeekDay = (RWeekDays)value;
                result = RScheduleRange.GetWeekDayName(objWeekDay);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Converting back always throws, so bindings that use this converter must be one-way.
            throw new NotImplementedException();
        }
    }
}
