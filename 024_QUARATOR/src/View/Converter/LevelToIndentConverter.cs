/*
 * Two one-way WPF converters for tree rows. The first turns a nesting level into a left margin.
 * The second maps a boolean-like value to the Visibility of the expand button. In both,
 * ConvertBack throws.
 */
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;

namespace QUARATOR.View.Converter
{
        public class LevelToIndentConverter : IValueConverter
        {
            private const double IndentSize = 19.0;
            public object Convert(object o, Type type, object parameter,
                                               CultureInfo culture)
            {
                // The value must be a boxed int; for level 2 the result is Thickness(38,0,0,0).
                return new Thickness((int) o * IndentSize, 0, 0, 0);
            }
            public object ConvertBack(object o, Type type, object parameter,
                                                      CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }

    /// <summary>
    /// Определеят видимость кнопки (раксраваются строки дерева)
    /// Value может быть Boolean или Boolean?
    /// </summary>
    public class CanExpandConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, CultureInfo culture)
        {
            Boolean expanded = false;
            if (value != null)
            {
                expanded = false;
                try
                {
                    // When the value is UnsetValue, null, or fails to convert, expanded stays
                    // false.
                    if (value != DependencyProperty.UnsetValue)
                        expanded = System.Convert.ToBoolean(value);
                }
                catch
                { }
            }
            // Hidden keeps the button's layout space, so rows without the button keep their
            // alignment.
            Visibility res = Visibility.Hidden;
            if (expanded)
                res = Visibility.Visible;
            else
                res = Visibility.Hidden;

            return res;
        }
        public object ConvertBack(object o, Type type, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
   }
}
