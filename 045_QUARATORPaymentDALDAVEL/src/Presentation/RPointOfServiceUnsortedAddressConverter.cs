/*
 * WPF value converter that turns an RAddress into display text. It shows the address Name when one
 * is present and otherwise returns the address's ToString member.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Business.Address;
using QUARATOR.Common;

namespace QUARATOR.Payment.DALDAVEL.Presentation
{
    /// <summary>
    /// Конвертер НЕсортированного адреса в строковое представление.
    /// </summary>
    [ValueConversion(typeof(RAddress), typeof(string))]
    public class RPointOfServiceUnsortedAddressConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var unsortedAddress = value as RAddress;
            // Non-address values, including null, yield null rather than an exception.
            if (unsortedAddress == null)
                return null;
            // Example: a Name of "" or null falls back to ToString; a non-empty Name is returned
            // as it is.
            return !string.IsNullOrEmpty(unsortedAddress.Name) ? unsortedAddress.Name : unsortedAddress.ToString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
