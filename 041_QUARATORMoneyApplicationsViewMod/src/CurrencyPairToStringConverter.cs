/*
 * Turns an RCurrencyPair into a display string for WPF binding, naming the second currency in
 * terms of the base one. Any other value yields an empty string, and ConvertBack yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Business.Money;

namespace QUARATOR.Money.Applications.ViewModels
{
    /// <summary>
    /// Метод для отображения в ListView выбора валютной пары в определённом формате
    /// </summary>
    [ValueConversion(typeof(RCurrencyPair), typeof(string))]
    public class CurrencyPairToStringConverter : IValueConverter
    {
        public CurrencyPairToStringConverter() { }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var pair = value as RCurrencyPair;
            string displayName = string.Empty;

            if (pair != null)
            {
                // For a pair with second currency ABC "Name A" and base currency XYZ "Name B", the
                // result is "(ABC) Name A в (XYZ) Name B".
                displayName = "(" + pair.SecondCurrency.ShortName + ") " + pair.SecondCurrency.Name + " в " +
                              "(" + pair.BaseCurrency.ShortName + ") " + pair.BaseCurrency.Name;
            }
            return displayName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
