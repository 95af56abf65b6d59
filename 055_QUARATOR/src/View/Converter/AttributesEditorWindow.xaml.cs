/*
 * Multi-value converter that turns a boolean flag into a Visibility, using a second bound value to
 * decide how a false flag hides the element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using QUARATOR.ViewModel.TypeManager;

namespace QUARATOR.View.Converter
{
    internal class AttributeSystemNameVisibilityConverter : System.Windows.Data.IMultiValueConverter
    {
        #region Члены IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            if ((values != null) && (values.Length > 0))
            {
                // A null or empty value array, or an unset first binding, leaves the result
                // Collapsed; a null first value is read as false by Convert.ToBoolean.
                if (values[0] != DependencyProperty.UnsetValue)
                {
                    bool isVisible = System.Convert.ToBoolean(values[0]);

                    bool isComboBoxItem = false;
                    if (values.Length > 1)
                    {
                        if (values[1] != DependencyProperty.UnsetValue)
                        {
                            isComboBoxItem = values[1] is ComboBoxItem;
                        }
                    }

                    // Inside a ComboBoxItem a false flag gives Hidden, which keeps the element's
                    // space; elsewhere it gives Collapsed. For example, [false, ComboBoxItem]
                    // gives Hidden, [false, "text"] gives Collapsed and [true] gives Visible.
                    if (isComboBoxItem)
                    {
                        result = isVisible ? Visibility.Visible : Visibility.Hidden;
                    }
                    else
                    {
                        result = isVisible ? Visibility.Visible : Visibility.Collapsed;
                    }
                }
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
