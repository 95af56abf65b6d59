/*
 * Combines several bound values with AND or OR, chosen by the converter parameter without regard
 * to case. Any other parameter, or a null array or parameter, gives false.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace QUARATOR.View.Converter
{
    public class BooleanExpresssionConverterMulti : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            bool retVal = false;

            if (value != null && parameter != null)
            {
                string param = System.Convert.ToString(parameter).ToUpper();
                if (param == "AND")
                {
                    // AND starts as true only for a non-empty array, so no values give false. Each
                    // UnsetValue, or value Convert.ToBoolean cannot read, counts as false because
                    // the exception is swallowed. For example, [true, "True", UnsetValue] gives
                    // false for AND and true for OR.
                    retVal = value.Length > 0;
                    for (int i = 0; i < value.Length; i++)
                    {
                        bool eq = false;

                        try
                        {
                            if (value[i] != DependencyProperty.UnsetValue)
                            {
                                eq = System.Convert.ToBoolean(value[i]);
                            }
                        }
                        catch { }

                        retVal &= eq;

                    }
                }
                else if (param == "OR")
                {
                    // OR starts from false, so an empty array also gives false.
                    for (int i = 0; i < value.Length; i++)
                    {
                        bool eq = false;

                        try
                        {
                            if (value[i] != DependencyProperty.UnsetValue)
                            {
                                eq = System.Convert.ToBoolean(value[i]);
                            }
                        }
                        catch { }

                        retVal |= eq;
                    }
                }
            }

            return retVal;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
