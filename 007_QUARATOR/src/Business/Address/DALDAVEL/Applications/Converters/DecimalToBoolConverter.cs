/*
 * Maps a decimal flag to a boolean: only exactly 1 is true, so 0, 2 and null all give false.
 * Converting back, true becomes 1 and false or null becomes null, not 0.
 */
using System;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Converters
{
     class DecimalToBoolConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            decimal? D = value as decimal?;
            if (D.HasValue)
            {
                if (D.HasValue)
                {
                    return (D.Value == 1);
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? D = value as bool?;
            if (D.HasValue)
            {
                if (D.Value == true)
                {
                    // The boxed result is an int, not a decimal.
                    return 1;
                }
            }
            return null;
        }
    }
}
