/*
 * Turns a typical operation ID into the operation's name when the converter parameter is "NAME",
 * matched after upper-casing. Other parameters or a null value return null, while a DBNull or zero
 * ID returns the placeholder "<Нет>".
 */
namespace QUARATOR.View.Converter
{
    using System;
    using System.Windows.Data;
    using QUARATOR.Business.TypeManager;
    using System.Windows;

    public class TypicalOperationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;
            String type = parameter as String;
            if (String.IsNullOrEmpty(type))
            {
                type = String.Empty;
            }
            else
            {
                type = type.ToUpper();
            }

            // Clearing the type for a null value means null returns null, not the placeholder.
            if (value == null)
            {
                type = string.Empty;
            }

            if (type == "NAME")
            {
                long operID = 0;
                if (value != null && value != DBNull.Value)
                {
                    operID = System.Convert.ToInt64(value);
                }
                // Zero doubles as the no-operation marker, since DBNull leaves operID at 0; both
                // skip the lookup.
                if (operID != 0)
                {
                    try
                    {
                        RTypicalOperation operation = RTypicalOperation.GetOperation(operID);
                        result = operation.Name;
                    }
                    catch (Exception ex)
                    {
                        result = ex.Message;
                    }
                }
                else
                {
                    result = "<Нет>";
                }
            }
            return result;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {

            return null;
        }
    }
}
