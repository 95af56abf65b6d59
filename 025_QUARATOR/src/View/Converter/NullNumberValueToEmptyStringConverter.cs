/*
 * Display converter for decimals: null, or a value whose text is "0", shows as an empty string.
 * ConvertBack turns edited text back into a decimal, and empty text becomes zero.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QUARATOR.View.Converter
{
    [ValueConversion(typeof(decimal), typeof(string))]
    public class NullNumberValueToEmptyStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strValue = null == value ? "0" : value.ToString();
            if (strValue != "0") // Здесь и далее "0" - значение "по умолчанию"
            {
                return strValue; 
            }
            else
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string strValue = value.ToString();
            decimal decValue = 0;
            Decimal.TryParse(strValue, out decValue);
            // Unparsable text also gives 0, because TryParse leaves decValue at 0 when it fails.
            // The culture argument is unused, so parsing follows the current culture.
            return "" == strValue ? 0 : decValue;
        }

        #endregion
    }
}
