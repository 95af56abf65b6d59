/*
 * Binding converter that turns a currency object into display text. It yields the short name and
 * the name joined by a space, a fixed placeholder for an unset currency, and null for any value
 * that is not an ICurrency.
 */
using System;
using System.Windows.Data;
using QUARATOR.Business.Money;

namespace QUARATOR.Financial.DALDAVEL.Applications.Converters {

  class CurrencyConverter : IValueConverter {

    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      ICurrency currency = value as ICurrency;
      if (currency != null) {
        // A currency with ID zero is treated as not set and shows the placeholder instead of empty
        // names.
        if (currency.ID == 0) {
          return "<Не задана>";
        } else {
          return currency.ShortName + " " + currency.Name;
        }
      }

      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
      throw new NotImplementedException();
    }

    #endregion
  }
}
