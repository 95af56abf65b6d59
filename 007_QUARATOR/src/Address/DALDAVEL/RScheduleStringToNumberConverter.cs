/*
 * Converts between text and nullable decimal for WPF bindings. Convert returns null for null,
 * empty or unparsable text, and ConvertBack returns an empty string for any value that is not a
 * decimal.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QUARATOR.Address.DALDAVEL
{
    /// <summary>
    /// Класс-конвертер для преобразования значения Nullable типа decimal из строки.
    /// </summary>
    public class RScheduleStringToNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal? dcRes = null;
            if (value != null)
            {
                string sValue = value.ToString();
                decimal dcValue;
                // This TryParse overload uses the current thread culture, not the culture
                // argument, so whether "1,5" or "1.5" parses depends on that setting.
                if (!string.IsNullOrEmpty(sValue) && decimal.TryParse(sValue, out dcValue))
                {
                    dcRes = dcValue;
                }
            }

            return dcRes;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string sRes = string.Empty;
            if (value != null)
            {
                // Only a boxed decimal passes. A boxed int, for example, gives null here and
                // converts to an empty string.
                decimal? dcValue = value as decimal?;
                if (dcValue != null)
                {
                    // Formatted with the current thread culture.
                    sRes = dcValue.ToString();
                }
            }

            return sRes;
        }
    }
}
