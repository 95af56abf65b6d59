/*
 * Hides a bound element only in Created mode: any other WorkModes value, and any value that is not
 * a WorkModes at all, which is treated as Readed, gives Visible.
 */
using System;
using System.Windows.Data;
using System.Windows;
using QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels;
using System.Globalization;

namespace QUARATOR.BankTopology.DALDAVEL.Applications.ViewModels
{
    [ValueConversion(typeof(WorkModes), typeof(Visibility))]
    public class WorkModesToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Visible;

            WorkModes mode = WorkModes.Readed;
            if (value is WorkModes)
                mode = (WorkModes)value;

            if (mode == WorkModes.Created)
            {
                visibility = Visibility.Collapsed;
            }

            return visibility;
        }

        /// <summary>
        /// Converting back always yields Readed, whatever the input.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return WorkModes.Readed;
        }
    }
}
