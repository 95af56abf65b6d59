/*
 * WPF one-way converter that shows only the part of a number before its first slash; converting
 * back is not supported.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace QUARATOR.Documents.DALDAVEL.MappingPlatPorAndReestr
{
    public class PlatPorNumberConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object returnValue = null;
            if (value != null)
            {
               string number = System.Convert.ToString(value);
                // For "123/4" the split gives "123" and "4", and "123" is returned; text without a
                // slash comes back whole, and null yields null.
                string[] subnumber = number.Split('/');
                returnValue = subnumber[0];
            }
            return returnValue;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
