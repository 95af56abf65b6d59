/*
 * Converts between text in the fixed dd.MM.yyyy form and nullable DateTime for WPF bindings.
 * Convert parses with the invariant culture and returns null for null, empty or unparsable input.
 * ConvertBack writes a DateTime in the same form and returns an empty string for anything else.
 * The culture argument is not used in either direction.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QUARATOR.Address.DALDAVEL
{
    /// <summary>
    /// Класс-конвертер для преобразования значения даты из строки в объект даты времени.
    /// </summary>
    public class RScheduleStringToDateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? dtRes = null;
            if (value != null)
            {
                string sValue = value.ToString();
                DateTime dtValue;
                // The match is exact, so a one-digit day or month, or a trailing time part, fails
                // and yields null.
                if (!string.IsNullOrEmpty(sValue) && DateTime.TryParseExact(sValue, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out dtValue))
                {
                    dtRes = dtValue;
                }
            }

            return dtRes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string sRes = string.Empty;
            if (value != null)
            {
                DateTime? dtValue = value as DateTime?;
                if (dtValue != null)
                {
                    // In a custom format the dot is a literal, so the output has the same form
                    // whatever the current culture.
                    sRes = ((DateTime)dtValue).ToString("dd.MM.yyyy");
                }
            }
            return sRes;
        }
    }
}
