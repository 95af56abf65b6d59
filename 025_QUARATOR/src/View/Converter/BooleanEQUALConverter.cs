/*
 * Turns a value into a boolean according to the converter parameter. With "true" in any case, the
 * value's boolean is returned, and with "false", its negation. A null value or parameter,
 * DependencyProperty.UnsetValue, or any other parameter text gives false. ConvertBack returns
 * null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace QUARATOR.View.Converter
{
    public class BooleanEQUALConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool retVal = false;

            if (value != null && parameter != null)
            {
                string param = System.Convert.ToString(parameter).ToUpper();
                if (param == "TRUE")
                {
                    if (value != DependencyProperty.UnsetValue)
                    {
                        retVal = System.Convert.ToBoolean(value);
                    }
                }
                else if (param == "FALSE" &&
                    value != DependencyProperty.UnsetValue)
                {
                    retVal = !System.Convert.ToBoolean(value);
                }
            }

            return retVal;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

}
