/*
 * Converts an RAgreeAccount for WPF display as its name followed by its type's comment, for
 * example "Name - Comment". It returns an empty string for any other value or when the account has
 * no type. ConvertBack always returns null, so the conversion is one-way.
 */
using System;
using System.Windows.Data;
using QUARATOR.Business.Agree;

namespace QUARATOR.Business.Repayment.DALDAVEL.ViewModels
{
    [ValueConversion(typeof(RAgreeAccount), typeof(string))]
    public class RAgreeAcountToStringConverter     : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            string result = string.Empty;

            RAgreeAccount account = value as RAgreeAccount;
            if (account != null && account.AccountType != null)
            {
                result = string.Format("{0} - {1}", account.AccountName, account.AccountType.Comment);
            }
            return result;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion

    }
}
