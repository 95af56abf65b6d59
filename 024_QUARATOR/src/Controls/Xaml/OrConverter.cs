using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Multi-binding converter of the report filter forms: true when any of the bound values is true.
    /// </summary>
    public class OrConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values != null && values.Any(v => v is bool && (bool)v);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
