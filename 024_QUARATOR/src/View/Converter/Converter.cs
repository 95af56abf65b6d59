/*
 * WPF binding converters that turn bound values into layout widths, numbers and control templates.
 * The multi-value converter reads an available width and a nesting level and returns the width
 * left after indenting by level. The numeric converter passes values through as doubles. The two
 * template converters ask the bound attribute view model's viewer for a control template. All of
 * them convert only toward the view, except that the numeric converter returns values back
 * unchanged.
 */
using System;
using System.Linq;
using QUARATOR.Core;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using QUARATOR.View.Model;
using QUARATOR.Util;
using QUARATOR.Util.View;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.View.Converter
{
    /// <summary>
    /// Expects a multi-binding where slot 0 is the available width and slot 1 is the nesting level;
    /// any further slots are ignored.
    /// </summary>
    public class LevelToWidthConverter : IMultiValueConverter
    {

        public object Convert(object[] value, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            double width = 0;
            double myWidth = 0;
            int level = 0;
            if (value != null)
            {
                for (int i = 0; i < value.Length; i++)
                {
                    // A value that fails to convert is swallowed, so its slot keeps its default of
                    // 0.
                    try
                    {
                        // Skips bindings that have not resolved yet instead of converting them.
                        if (value[i] != DependencyProperty.UnsetValue)
                        {
                            if (i == 0)
                            {
                                myWidth = System.Convert.ToDouble(value[i]);
                            }
                            else if (i == 1)
                            {
                                level = System.Convert.ToInt32(value[i]);
                            }


                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            // Indents by 20 per level and never goes negative: width 300 at level 2 gives 260,
            // while width 30 at level 2 gives -10, which is clamped to 0.
            width = Math.Max(myWidth - 20 * level, 0);
            return width;
        }

        public object[] ConvertBack(object o, Type[] type, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: a multi-binding in TwoWay mode would throw here.
            throw new NotSupportedException();
        }
    }



    public class DoubleToDecimalConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            object convertedValue = null;
            // Null or unset input yields null rather than 0.
            if (value != null && value != DependencyProperty.UnsetValue)
            {
                // Any convertible input, such as an int or a numeric string, comes back as a boxed
                // double.
                double currentValue = System.Convert.ToDouble(value);
                convertedValue = currentValue;
            }
            return convertedValue;
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            return o;
        }
    }

    internal class AttributeValueTemplateConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;
            AttributeValueViewModel avvm = value as AttributeValueViewModel;
            if (avvm != null)
            {
                // The view model's own viewer chooses the template, so anything that is not an
                // AttributeValueViewModel binds to null.
                result = avvm.AttributeValueViewer.GetAttributeValueControlTemplate(avvm);
            }
            return result;
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    internal class MainStyleTemplateConverter : IValueConverter
    {
        public object Convert(object value, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;
            AttributeValueViewModel avvm = value as AttributeValueViewModel;
            if (avvm != null)
            {
                // Same lookup as the value template converter, but it asks the viewer for the main
                // style template.
                result = avvm.AttributeValueViewer.GetMainStyleControlTemplate(avvm);
            }
            return result;
        }

        public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
