/*
 * Shows an IBank as "BIK, Name", or as the name alone when the BIK is empty. A null value, a
 * non-bank value or RBank.Empty gives the placeholder string. ConvertBack passes the value
 * through.
 */
using System;
using System.Windows.Data;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;


namespace QUARATOR.Payment.DALDAVEL.Applications.ViewModels
{
    public class BankToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            string res = string.Empty;

            IBank bank = value as IBank;
            if (bank != null && bank != RBank.Empty)
            {
                // Checking the BIK first avoids text that starts with ", ".
                if(string.IsNullOrEmpty(bank.BIK))
                    res = bank.Name;
                else
                    res = bank.BIK + ", " + bank.Name;
            }
            else
            {
                res = "- Не задан -";
            }
            return res;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
