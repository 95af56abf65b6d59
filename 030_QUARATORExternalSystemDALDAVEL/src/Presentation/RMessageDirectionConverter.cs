/*
 * Turns a one-letter message direction code into a Russian display label for a binding, yielding
 * an empty string when there is no usable code.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;

    [ValueConversion(typeof(String), typeof(String))]
    public class RMessageDirectionConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = string.Empty;
            if( value != null )
            {
                string s = value as string;
                // Null, empty or non-string values yield an empty string. "I" maps to the Russian
                // word for incoming, "O" to outgoing, and any other non-empty string to unknown.
                if( !string.IsNullOrEmpty(value as string) )
                {
                    if( s == "I" )
                        ret = "Входящее";
                    else if( s == "O" )
                        ret = "Исходящее";
                    else
                        ret = "Неизвестное";
                }
            }
            return ret;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
