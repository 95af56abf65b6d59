/*
 * WPF value converter that shows the decimal -1 as the text "<не задан>" and passes every other
 * value through unchanged. ConvertBack returns its input as is, so the text is never turned back
 * into -1.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls;

namespace QUARATOR.CardNET.DALDAVEL.Application.Converters
{
    public class DecimalStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is decimal)
            {
                decimal dec = (decimal)value;
                // Decimal equality ignores scale, so -1.00m also shows the text, while a
                // non-decimal such as the int -1 goes to the else branch.
                if (dec == -1)
                {
                    return "<не задан>";
                }
                else
                {
                    return dec;
                }
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        #endregion
    }
}
