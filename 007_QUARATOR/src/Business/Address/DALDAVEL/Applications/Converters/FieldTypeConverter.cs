/*
 * One-way WPF binding converter that shows a template row's type code as text. "A" becomes "Поле",
 * "D" becomes "Разделитель", and anything else, including null or a non-string value, becomes an
 * empty string. ConvertBack throws, so it only fits read-only bindings.
 */
using System;
using System.Windows.Data;
using QUARATOR.Common;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core.Converters;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Converters
{
    internal class FieldTypeConverter : IValueConverter
    {

         #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string sValue = value as string;
            if (sValue == "A") return "Поле";
            else if (sValue == "D") return "Разделитель";
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
