/*
 * A WPF value converter that turns a dealer into one line of text: its full name and its authority
 * period. Any other value gives a placeholder. Converting back is not supported and returns null.
 */
namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Windows.Data;
    using QUARATOR.Business.Client;

    /// <summary>
    /// Выводит ФИО полномочий для указанного уполномоченного лица
    /// </summary>
    [ValueConversion(typeof(RDealer), typeof(string))]
    internal class RDealerToTextConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var dlr = value as RDealer;
            string ret = "<Не задано>";
            if (dlr != null)
            {
                // Both dates use the culture's short date pattern.
                ret = string.Format("{0}, полномочия с {1:d} по {2:d}", dlr.FullName, dlr.StartDate, dlr.EndDate);
            }
            return ret;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
