/*
 * Reads an integer state from the first value of a multi-binding and, when it equals 2, exposes
 * error details. With parameter "VISIBLE" it returns Visible for state 2 and Collapsed otherwise.
 * With "LIST" and state 2 it builds an RErrorCollection, using the second and third values as
 * short and full descriptions. Every other case returns null.
 */
using System;
using System.Windows.Data;
using QUARATOR.ViewModel.BankOperation;
using QUARATOR.Common;
using System.Windows;


namespace QUARATOR.View.Converter
{
    public class ErrorConverterMulti : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;
            object v;
            int state = 0;
            String type = parameter as String;
            if (String.IsNullOrEmpty(type))
            {
                type = string.Empty;
            }
            else
            {
                // Upper-casing makes the parameter match the upper-case keys below regardless of
                // how it was written.
                type = type.ToUpper();
            }
            if (value.Length > 0)
            {
                v = value[0];
                if (v != null && v != DBNull.Value && v != DependencyProperty.UnsetValue)
                {
                    // A state value that cannot be converted falls back to 0, so the row is
                    // treated as having no error rather than failing the binding.
                    try
                    {
                        state = System.Convert.ToInt32(v);
                    }
                    catch
                    {
                        state = 0;
                    }
                }
            }
            if (type == "VISIBLE")
            {
                result = (state == 2) ? Visibility.Visible : Visibility.Collapsed;
            }
            else if (state == 2 && type == "LIST")
            {
                string shortDesc = null, fullDesc = null;
                // Missing or null description slots stay null; for example, a binding with only
                // two values passes a null full description.
                if (value.Length > 1)
                {
                    v = value[1];
                    if (v != null && v != DBNull.Value && v != DependencyProperty.UnsetValue)
                    {
                        shortDesc = System.Convert.ToString(v);
                    }
                }
                if (value.Length > 2)
                {
                    v = value[2];
                    if (v != null && v != DBNull.Value && v != DependencyProperty.UnsetValue)
                    {
                        fullDesc = System.Convert.ToString(v);
                    }
                }

                result = new RErrorCollection(shortDesc, fullDesc);
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {

            return null;
        }

    }
}
