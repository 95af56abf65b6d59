/*
 * Converts a bound date into a nullable date with the time of day dropped, and maps null or the
 * default date to null so the target shows an empty value. ConvertBack passes the value back
 * unchanged.
 */
using System;
using System.Windows.Data;

namespace QUARATOR.Money.Applications.ViewModels
{

    [ValueConversion(typeof(DateTime), typeof(Nullable<DateTime>))]
    public class CutTimeFromDateTimeToDateTimeQuestionConverter : IValueConverter
    {
        #region IValueConverter Members
        //Преобразует DateTime в Nullable<Datetime>.
        //Если дата установлена на 01.01.0001 и время на 00:00:00, то Nullable<Datetime> будет равен NULL
        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              System.Globalization.CultureInfo culture)
        {
            object returnValue;
            // The default-date test compares formatted text, so it matches only when ToString
            // prints day.month.year with exactly that time layout.
            if (value != null && value.ToString() != "01.01.0001 0:00:00")
            {
                // Day, month and year are cut from characters 0-1, 3-4 and 6-9 of
                // value.ToString(), which uses the current thread culture, not the culture
                // argument; the time part is dropped.
                DateTime buff = new DateTime
                                (
                                int.Parse(value.ToString().Substring(6, 4)),
                                int.Parse(value.ToString().Substring(3, 2)), 
                                int.Parse(value.ToString().Substring(0, 2))
                                );
                returnValue = (DateTime?)(buff);
            }
            else
            {
                returnValue = null;
            }

            return returnValue;
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            return value;
        }

        #endregion
    }

}
