/*
 * Shows a bound value as its string form, and shows the text "0.0" in its place when the value is
 * null. ConvertBack applies the same rule in the other direction.
 */
using System;
using System.Windows.Data;

namespace QUARATOR.Money.Applications.ViewModels
{

    [ValueConversion(typeof(Object), typeof(string))]
    public class NotNullConverter : IValueConverter
    {
        #region IValueConverter Members
        //проверяет объект на нулл. Если он нулл, то вернет ноль в дабле, иначе вернет значение объекта
        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // The default is the string "0.0", not a number, so the target always receives text.
            string returnValue = "0.0";
            if (value != null)
            {
                returnValue = value.ToString();
            }

            return returnValue;
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            // Going back also yields a string: the target's value is never parsed back into a
            // number.
            string returnValue = "0.0";
            if (value != null)
            {
                returnValue = value.ToString();
            }
            return returnValue;
        }

        #endregion
    }
}
