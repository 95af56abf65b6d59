/*
 * Formats three bound date parts, day, month and year, as one slash-separated string and shows
 * underscores for any part that is missing. Converting back is not supported.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;

namespace QUARATOR.FinancialMonitoring.DALDAVEL.Presentation.Converters
{
    public class TripletDateToStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Count() < 3)
            {
                throw new ArgumentOutOfRangeException("Количество параметров должно быть не меньше трех");
            }

            // Each value is unboxed as a nullable int, so an int or null works, while a value of
            // any other type throws an InvalidCastException.
            int? nDay = (int?)values[0];
            int? nMonth = (int?)values[1];
            int? nYear = (int?)values[2];

            // For example, day 5, month null and year 987 give 05/__/0987.
            return string.Format("{0}/{1}/{2}",
                                    nDay.HasValue   ? nDay.ToString().PadLeft(2, '0')   : "__",
                                    nMonth.HasValue ? nMonth.ToString().PadLeft(2, '0') : "__",
                                    nYear.HasValue  ? nYear.ToString().PadLeft(4, '0')  : "____"
                                );
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
