/*
 * Converts between a decimal amount plus a currency and one editable decimal. Convert multiplies
 * the amount by the currency's CRCF, and ConvertBack divides it back and returns the amount
 * together with that same currency. The currency is kept in a private property between the two
 * calls, so ConvertBack on an instance uses whatever currency its last Convert saw.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Business.Money;
namespace QUARATOR.Payment.DALDAVEL.Applications.Converters
{
    public class RSummToAmountConverter: IMultiValueConverter
    {
        #region Properties

        private ICurrency Currency
        {
            get;
            set;
        }
        #endregion

        #region Method

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Decimal? _summ = null;
            ICurrency _currency = null;
            Decimal? _result = null;
            if (values.Length > 0)
            {
                _summ = values[0] as Decimal?;
            }
            if (values.Length > 1)
            {
                _currency = values[1] as ICurrency;
            }
            // The currency is saved even when it is null, so ConvertBack never reuses a currency
            // from a Convert call before the last one.
            Currency = _currency;

            if (_summ.HasValue)
            {
                if (_currency != null)
                {
                    _summ = _summ * _currency.CRCF;
                }

                _result = _summ;
            }

            return _result;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            object[] _result = new object[2];
            Decimal? _summ = null;
            if (value != null)
            {
                _summ = value as Decimal?;

                if (Currency != null)
                {
                    // Example: with CRCF 3, Convert turns 100 into 300 and ConvertBack turns 300
                    // back into 100. With no saved currency the value passes through unchanged.
                    _summ = _summ / Currency.CRCF;
                }
            }
            _result[0] = _summ;
            _result[1] = Currency;
            return _result;
        }
        #endregion
    }
}
