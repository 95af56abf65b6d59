using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

// The prefix velletix of the XAML that the report builder writes and CommonExt rewrites names the
// controls, the parameter fields and the converters by this one namespace.
[assembly: XmlnsDefinition("http://www.velletix.ru/xaml/presentation", "QUARATOR.Controls.Xaml")]
[assembly: XmlnsDefinition("http://www.velletix.ru/xaml/presentation", "QUARATOR.Controls.Xaml.EditParameter")]
[assembly: XmlnsDefinition("http://www.velletix.ru/xaml/presentation", "QUARATOR.View.Converter")]

namespace QUARATOR.View.Converter
{
    /// <summary>
    /// The negation of a flag, both ways: a read-only flag binds to IsEnabled.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(bool))]
    public class UnBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }

    /// <summary>
    /// A set flag hides the element: a Hidden flag binds to Visibility.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class UnBoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility && (Visibility)value != Visibility.Visible;
        }
    }
}
