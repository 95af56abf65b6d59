/*
 * Binding converter that passes an exchange rate to the view unchanged. On the way back it turns
 * the entry whose ID is -1 into null, so the bound source receives no rate at all.
 */
using System;
using System.Windows.Data;
using QUARATOR.Business.Money;

namespace QUARATOR.Financial.DALDAVEL.Applications.Converters
{
    public class ExchangeRateSelectedConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // The cast requires any non-null value to be an RExchangeRate. A value of another
                // type makes this line throw InvalidCastException.
                if (((RExchangeRate)value).ID == -1)
                {
                    return null;
                }
            }
            return value;
        }

        #endregion
    }
}
