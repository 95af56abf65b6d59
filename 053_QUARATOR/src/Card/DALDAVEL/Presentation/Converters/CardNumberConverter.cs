/*
 * Formats a card number string for display by inserting a space before every fourth character
 * after the first, so "1234567890123456" becomes "1234 5678 9012 3456". Null passes through as
 * null, and converting back throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace QUARATOR.Card.DALDAVEL.Presentation.Converters
{
    [ValueConversion(typeof(string), typeof(string))]
    class CardNumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,CultureInfo culture)
        {
            // A value that is not a string makes this cast throw.
            string s = (string)value;
            if (s == null)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            for(int i=0;i<s.Length;i++)
            {
                if (i != 0 && i % 4 == 0)
                {
                    sb.Append(" ");
                }

                sb.Append(s[i]);
            }

            return sb.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
