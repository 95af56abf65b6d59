/*
 * Builds display text for an RBaseAgree for WPF bindings: the agreement name, then " от " and the
 * short subscription date, then "  -  " and the bank product name. A null value, a value that is
 * not an RBaseAgree, or an agreement with no name and no product name shows the placeholder
 * string. ConvertBack returns the value unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Data;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Core;


namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    public class AgreeToStringConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string res = "- Не задан -";
            RBaseAgree agree = value as RBaseAgree;

            if (agree != null)
            {
                StringBuilder sb = new StringBuilder();
                string subscDate;
                string productName;
                if (!string.IsNullOrEmpty(agree.Name))
                {
                    sb.Append(agree.Name);
                    // The date is appended only inside the name branch, so an agreement without a
                    // name loses its date as well. ToShortDateString uses the current thread
                    // culture, not the culture argument.
                    if (agree.AgreeSubscriptionDate != null)
                    {
                        subscDate = agree.AgreeSubscriptionDate.Value.ToShortDateString();
                        sb.Append(@" от ");
                        sb.Append(subscDate);
                    }
                }


                // The product part is added even when no name was written, so the text then starts
                // with the separator, e.g. "  -  ProductName".
                if (agree.BankProduct != null &&
                    !string.IsNullOrEmpty(agree.BankProduct.Name))
                {
                    productName = agree.BankProduct.Name;
                    sb.Append(@"  -  ");
                    sb.Append(productName);
                }


                // An empty builder means neither part applied, so the placeholder is kept.
                if (sb.Length > 0)
                    res = sb.ToString();
            }

            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
