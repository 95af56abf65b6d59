/*
 * WPF multi-value converter that returns the maximum or the minimum of the bound values, chosen by
 * the converter parameter "MAX" or "MIN" in any letter case. Values that are unset or fail to
 * convert count as 0. ConvertBack does no reverse conversion.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace QUARATOR.View.Converter
{
    public class MathConverterMulti : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Result when the values or the parameter are null, and for any parameter other than
            // MAX or MIN: in those cases it is returned as positive infinity.
            var result = Double.PositiveInfinity;
            if (value != null && parameter != null)
            {
                // Upper-casing makes "max", "Max" and "MAX" all select the same branch.
                var stringParameter = System.Convert.ToString(parameter).ToUpper();

                if (stringParameter == "MAX")
                {
                    // Starting values are the identities for each operation, so an empty array
                    // returns negative infinity for MAX and positive infinity for MIN.
                    result = Double.NegativeInfinity;
                }
                else if (stringParameter == "MIN")
                {
                    result = Double.PositiveInfinity;
                }

                for (var i = 0; i < value.Length; i++)
                {
                    // Unset bindings and values that fail conversion both stay at 0.0 and still
                    // take part in the comparison. For example, {3, "x", 5} gives 5 for MAX but 0
                    // for MIN.
                    var current = 0.0;
                    try
                    {
                        if (value[i] != DependencyProperty.UnsetValue)
                        {
                            current = System.Convert.ToDouble(value[i]);
                        }
                    }
                    catch
                    {
                    }
                    if (stringParameter == "MAX")
                    {
                        result = System.Math.Max(result, current);
                    }
                    else if (stringParameter == "MIN")
                    {
                        result = System.Math.Min(result, current);
                    }
                }
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
        object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; a reverse conversion gets null.
            return null;
        }
    }
}
