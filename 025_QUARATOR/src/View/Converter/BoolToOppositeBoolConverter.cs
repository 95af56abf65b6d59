/*
 * Boolean negation converters for bindings; BoolToOppositeBoolConverter tolerates missing values,
 * while SimpleBoolToOppositeBoolConverter requires real booleans.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace QUARATOR.View.Converter
{
    public class BoolToOppositeBoolConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// Null or DependencyProperty.UnsetValue counts as false, so the result is true. Other
        /// values go through Convert.ToBoolean, which also accepts strings such as "True".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool retVal = false;
            if (value != null && value != DependencyProperty.UnsetValue)
            {
                retVal = System.Convert.ToBoolean(value);
            }

            return !retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !System.Convert.ToBoolean(value);
        }
        #endregion
    }

    public class SimpleBoolToOppositeBoolConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Casts directly, so a null or non-bool value throws in both directions.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(bool)value;
        }

        #endregion
    }
}
