/*
 * Converts a nullable decimal to an int for the view, truncating so that 2.9 becomes 2, and gives
 * null for null or non-decimal input. Converting back widens an int to decimal, but 0 or a non-int
 * value becomes null, so a shown 0 is stored as null.
 */
using System;
using System.Windows.Data;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Converters
{
    internal class DecimalQToIntConverter2 : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            decimal? val = value as decimal?;

            if (val != null && val.HasValue)
            {
                return (int)val.Value;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int? intVal = value as int?;

            if (intVal != null && intVal.Value != 0)
            {
                return System.Convert.ToDecimal(intVal.Value);
            }
  
            return null;
        }
    }
}
