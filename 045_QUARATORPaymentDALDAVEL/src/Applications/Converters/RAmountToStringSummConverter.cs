/*
 * Shows a decimal amount as a grouped number string in a multi-binding. The first bound value is
 * the amount, and an optional second value is a currency whose CRCF multiplies it. Conversion
 * works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Business.Money;

namespace QUARATOR.Payment.DALDAVEL.Applications.Converters
{
    public class RAmountToStringSummConverter : IMultiValueConverter
    {
        #region Method
        
        /// <summary>
        /// A missing or non-decimal first value gives an empty string. A missing or non-currency
        /// second value leaves the amount unscaled.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Decimal? _summ = null;
            ICurrency _currency = null;
            String _result = String.Empty;
            if (values.Length > 0)
            {
                _summ = values[0] as Decimal?;
            }
            if (values.Length > 1)
            {
                _currency = values[1] as ICurrency;
            }

            if (_summ.HasValue)
            {
                if (_currency != null)
                {
                    _summ = _summ * _currency.CRCF;
                }
                // The {0:N} format uses the current thread culture, not the culture argument
                // passed in.
                _result = String.Format("{0:N}", _summ);
            }

            return _result;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        #endregion
        
    }
}
