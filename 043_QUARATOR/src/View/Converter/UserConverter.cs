/*
 * Resolves a user ID to the user's name when the converter parameter is "NAME", matched after
 * upper-casing. Anything else, including a null or DBNull value or another parameter, returns the
 * placeholder "<Нет>".
 */
namespace QUARATOR.View.Converter
{
    using System;
    using System.Windows.Data;
    using QUARATOR.Business.BankTopology;

    public class UserConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = "<Нет>";
            String type = parameter as String;
            if (String.IsNullOrEmpty(type))
            {
                type = String.Empty;
            }
            else
            {
                type = type.ToUpper();
            }

            if (value == null)
            {
                type = string.Empty;
            }

            // Unlike the department and workstation converters, there is no zero check here: any
            // non-null ID, 0 included, goes to RUser.GetUser.
            if (type == "NAME" && value != null && value != DBNull.Value)
            {
                try
                {
                    decimal usrID = System.Convert.ToDecimal(value);
                    IUser user = null;
                    user = RUser.GetUser(usrID);
                    result = user.Name;
                }
                catch (Exception ex)
                {
                    result = ex.Message;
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
