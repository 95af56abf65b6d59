/*
 * Converts a nullable decimal to an int for display and an int back to a decimal. Null or
 * non-decimal input shows as 0, and a non-int value converts back to null.
 */
using System;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Converters
{
     class DecimalQToIntConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            decimal? D = value as decimal?;
            if (D.HasValue)
            {
                if (D.HasValue)
                {
                    // The explicit cast truncates toward zero, so 3.9 shows as 3 and -3.9 as -3. A
                    // value outside the int range throws OverflowException.
                    return ((int)D.Value);
                }
            }
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int? D = value as int?;
            if (D.HasValue)
            {
                return ((decimal)D.Value);
            }
            return null;
        }
    }
}
