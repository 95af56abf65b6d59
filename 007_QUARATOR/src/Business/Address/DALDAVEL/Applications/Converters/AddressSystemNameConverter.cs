/*
 * Displays an AddressSystemName as its Name and FullName joined by " - ". Any other value,
 * including null, yields null, and converting back throws NotSupportedException.
 */
using System;

using QUARATOR.Common;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Converters
{
    class AddressSystemNameConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            AddressSystemName AddressSystemName = value as AddressSystemName;
            if (AddressSystemName != null)
            {
                // For example, Name "A" and FullName "B" display as "A - B".
                return AddressSystemName.Name +" - "+ AddressSystemName.FullName;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
