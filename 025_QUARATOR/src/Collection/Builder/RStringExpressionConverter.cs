/*
 * WPF value converter between a plain string and an RStringExpression that wraps it.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Collection.Builder;
using QUARATOR.Core;
namespace QUARATOR.Collection.Builder
{
    [ValueConversion(typeof(string), typeof(RStringExpression))]
    public class RStringExpressionConverter : IValueConverter
    {


        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value makes the cast throw. A null value reaches the RStringExpression
            // constructor as null.
            var val = (string)value;
            return new RStringExpression(val);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not an RStringExpression converts back to an empty string.
            string result = string.Empty;
            var valRes = value as RStringExpression;
            if (valRes != null)
            {
                result = valRes.Text;
            }
            return result;
        }

        #endregion
    }
}
