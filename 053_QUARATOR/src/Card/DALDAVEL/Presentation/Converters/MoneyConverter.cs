/*
 * Formats a nullable decimal as a two-decimal currency string in the current culture, then strips
 * the culture's currency symbol so only the formatted number remains. Null yields null, and
 * converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace QUARATOR.Card.DALDAVEL.Presentation.Converters
{
    [ValueConversion(typeof(decimal), typeof(string))]
    class MoneyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal? s = (decimal?)value;
            if (s == null)
            {
                return null;
            }

            // Both the formatting and the symbol lookup below use CultureInfo.CurrentCulture; the
            // culture argument is not consulted.
            string moneyStr = s.Value.ToString("c2");
            moneyStr = RemoveExtraChars(moneyStr);
            return moneyStr;
        }

        private string RemoveExtraChars(string str)
        {
            string currSymbol=CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol;
            // Only a leading or a trailing symbol is removed, and the prefix wins if both match.
            // Trim then drops the space some cultures put next to the symbol. A symbol in any
            // other position stays.
            if (str.StartsWith(currSymbol))
            {
                str = str.Substring(currSymbol.Length);
            }
            else if (str.EndsWith(currSymbol))
            {
                str = str.Substring(0, str.Length - currSymbol.Length);
            }

            str = str.Trim();
            return str;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
