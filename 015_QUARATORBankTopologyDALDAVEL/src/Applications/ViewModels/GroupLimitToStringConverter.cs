/*
 * Turns a floor limit group into one line: its group code, then the system and standard limits,
 * each as amount and currency short name. Any other value, null included, becomes an empty string,
 * and converting back is not supported.
 */
using System;
using System.Windows.Data;
using QUARATOR.BankTopology.DALDAVEL.Presentation;
using QUARATOR.Business.BankTopology;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    public class GroupLimitToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string rez = string.Empty;
            RFloorLimitGroup group = value as RFloorLimitGroup;
            if (group != null)
            {
                // No culture is passed to string.Format, so amounts are formatted with the current
                // thread culture.
                rez = string.Format("{0}, системный лимит: {1} {2}, стандартный лимит: {3} {4}", group.GroupCode, group.SystemLimit.Amount, group.SystemLimit.Currency.ShortName, group.StandartLimit.Amount, group.StandartLimit.Currency.ShortName);
            }
            return rez;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
