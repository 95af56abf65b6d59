using System;
using System.Globalization;
using System.Windows.Data;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Enables export only when the status string is one of C, D, E, P, O or N and the numeric flag
    /// equals zero.
    /// </summary>
    public class ReadyToExportConverter: IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Starting at -10 keeps the result false if no numeric value is bound.
            decimal flag = -10;
            string state = string.Empty;
            bool enabled = false;
            for (int i = 0; i < value.Length; i++)
            {
                // Only a decimal is taken as the flag; a null, an unset value or another type is
                // skipped, so without a decimal flag the result is false.
                if (value[i] is string)
                    state = value[i].ToString();
                else if (value[i] is decimal)
                    flag = (decimal) value[i];
            }

            enabled = (state == "C" || state == "D" || state == "E" || state == "P" || state == "O" ||
                       state == "N") && flag == 0;
            return enabled;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
