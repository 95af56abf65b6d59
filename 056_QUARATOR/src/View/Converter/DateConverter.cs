/*
 * Holds four WPF binding converters over nullable dates. One formats a date as text, two snap a
 * date to the first or last day of its month, and one ignores its input and builds a date from the
 * database system date, shifted by offsets in the binding parameter. Null input gives an empty
 * string or null rather than an error. Only the two month converters convert back, and they pass
 * the value through.
 */
using System;
using System.Windows;
using System.Windows.Data;
using QUARATOR.Common;

namespace QUARATOR.View.Converter
{
    /// <summary>
    /// Конвертер из дат в строки
    /// </summary>
    [ValueConversion(typeof(DateTime?), typeof(String))]
    public class DateConverter : IValueConverter
    {        
        /// <summary>
        /// Конвертирует дату
        /// </summary>
        /// <param name="value">Исходная дата</param>
        /// <param name="parameter">Параметры форматирования</param>
        /// <returns>Строка с датой</returns>
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            string lRetVal = "";

            if (value == null)
            {
                return lRetVal;
            }

            // A non-null value that is not a DateTime makes this cast throw InvalidCastException.
            DateTime? lDate = (DateTime?)value;

            if (!lDate.HasValue)
            {
                return lRetVal;
            }

            DateTime lInDate = lDate.Value;

            string lFormat;

            if (parameter == null)
            {
                lFormat = "dd.MM.yyyy";
            }
            else
            {
                // The parameter is cast, not converted, so it must be a string. The culture
                // argument is never used, so ToString formats with the current thread culture.
                lFormat = (string)parameter;
            }

            try
            {
                lRetVal = lInDate.ToString( lFormat ) ;                
            }
            catch
            {
                lFormat = "dd.MM.yyyy";
                lRetVal = lInDate.ToString(lFormat);
            }

            return lRetVal;
        }
        /// <summary>
        /// Не используется
        /// </summary>
        /// <exception cref="System.NotImplementedException"/>
        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    [ValueConversion(typeof(DateTime?), typeof(DateTime?))]
    public class FirstMonthDayDateConverter : IValueConverter
    {
        #region IValueConverter Members

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime? lRetVal = null;
            if (value != null)
            {
                DateTime? lDate = (DateTime?)value;
                if (lDate.HasValue)
                {
                    DateTime lInDate = lDate.Value;
                    // The new DateTime drops the time of day; for example, a 15th at 14:30 becomes
                    // the 1st of the same month at midnight.
                    lRetVal = new DateTime(lInDate.Year, lInDate.Month, 1);
                }
            }
            return lRetVal;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value as DateTime?;
        }
        #endregion
    }

    [ValueConversion(typeof(DateTime?), typeof(DateTime?))]
    public class LastMonthDayDateConverter : IValueConverter
    {
        #region IValueConverter Members

        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            DateTime? lRetVal = null;
            if (value != null)
            {
                DateTime? lDate = (DateTime?)value;
                if (lDate.HasValue)
                {
                    DateTime lInDate = lDate.Value;
                    // DaysInMonth picks the month length, so February gives the 29th in a leap
                    // year and the 28th otherwise, again with the time dropped.
                    lRetVal = new DateTime( lInDate.Year, lInDate.Month, DateTime.DaysInMonth(lInDate.Year, lInDate.Month) ) ;
                }
            }
            return lRetVal;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return value as DateTime?;
        }
        #endregion
    }


    [ValueConversion(typeof(Object), typeof(DateTime?))]
    public class GetSysdateDateConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType,
            Object parameter, System.Globalization.CultureInfo culture)
        {

            DateTime? lRetVal = null;
            int lYChange = 0, lMChange = 0, lDChange = 0;
            string lStr = string.Empty;
            // The bound value is never read; the parameter alone decides the result.
            if(parameter!=null)
            {
                lStr = parameter.ToString() ;
            }

            if (!string.IsNullOrEmpty(lStr))
            {
                bool lCorrect = false;

                // A parameter that parses as a boolean decides alone: "true" gives the database
                // date with no shift and "false" gives null. Otherwise it must be three
                // ';'-separated integers in day;month;year order, and any part that fails to parse
                // counts as 0.
                if (!bool.TryParse(lStr, out lCorrect))
                {
                    string[] lParams = lStr.Split(new char[] { ';' });
                    // Any other part count leaves lCorrect false, so the converter returns null.
                    lCorrect = (lParams.Length == 3);
                    if (lParams.Length == 3)
                    {
                        if (!int.TryParse(lParams[0], out lDChange))
                        {
                            lDChange = 0;
                        }
                        if (!int.TryParse(lParams[1], out lMChange))
                        {
                            lMChange = 0;
                        }
                        if (!int.TryParse(lParams[2], out lYChange))
                        {
                            lYChange = 0;
                        }
                    }
                }
                if (lCorrect)
                {
                    DateTime lSysdate = REnvironment.Current.SystemPreferences.DBSysdate;
                    // Shifts apply years, then months, then days, to the date part of the database
                    // sysdate. For example, "-1;0;0" gives the previous day, and "0;1;0" from a
                    // 31st gives the last day of a shorter next month, since AddMonths clamps the
                    // day.
                    lRetVal = lSysdate.Date.AddYears(lYChange).AddMonths(lMChange).AddDays(lDChange);
                }
            }
            return lRetVal;

        }


        public Object ConvertBack(Object value, Type targetType,
            Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

     }
 

}
