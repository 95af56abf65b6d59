/*
 * Two one-way date formatters for bindings that show both a null value and DateTime.MinValue as an
 * empty string, so an unset date appears blank. MinDateConverter writes day, month and four-digit
 * year separated by dots. DateConverter adds hours, minutes and seconds in 24-hour form. The
 * culture argument is not used by either converter.
 */
using System;
using System.Windows.Data;

namespace QUARATOR.Financial.DALDAVEL.Applications.Converters
{
    public class MinDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // Unboxing cast: a non-null value of any type other than DateTime throws
                // InvalidCastException.
                DateTime dt = (DateTime)value;
                if (dt != DateTime.MinValue)
                {
                    return dt.ToString("dd.MM.yyyy");
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class DateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                DateTime dt = (DateTime)value;
                // MinValue is the sentinel for a missing date and falls through to the empty
                // string.
                if (dt != DateTime.MinValue)
                {
                    return dt.ToString("dd.MM.yyyy HH:mm:ss");
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == string.Empty)
            {
                return null;
            }
            return value;
        }
    }
}
