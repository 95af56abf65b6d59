/*
 * Turns a stop-list ID from a binding into that stop-list's name by searching the shared stop-list
 * collection and reloading it once on a miss. A null, unparsable or unknown value yields an empty
 * string, and converting back is not supported.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;

using QUARATOR.FinancialMonitoring;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.Converters
{
    public class StoplistIdToNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // если передано - пытаемся найти по его id запись в справочнике стоп-листов
            if (value != null)
            {
                decimal nStoplistID;
                // The value is parsed from its string form, so a decimal, an int or a numeric
                // string all match, and anything else gives the empty result.
                if (decimal.TryParse(value.ToString(), out nStoplistID))
                {
                    // если записей нет или запись не найдена - перезагружаем
                    IStoplist foundStoplistData = RStoplistCollection.StoplistCollection.Where(sl => sl.ID == nStoplistID).FirstOrDefault();
                    if (foundStoplistData == null)
                    {
                        // A miss causes one reload and one more search, with no further retry.
                        RStoplistCollection.Reload();
                        foundStoplistData = RStoplistCollection.StoplistCollection.Where(sl => sl.ID == nStoplistID).FirstOrDefault();
                    }

                    return (foundStoplistData == null) ? string.Empty : foundStoplistData.Name;
                }
                else
                {
                    return string.Empty;
                }
            }

            // иначе - возвращаем пустую строку
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
