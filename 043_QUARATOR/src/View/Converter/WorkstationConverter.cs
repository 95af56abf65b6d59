/*
 * Resolves a workstation ID to its name when the converter parameter is "NAME", matched after
 * upper-casing. Other parameters and a null value return the placeholder "<Нет>".
 */
namespace QUARATOR.View.Converter
{
    using System;
    using System.Windows.Data;
    using QUARATOR.Business.BankTopology;

    public class WorkstationConverter : IValueConverter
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

            if (type == "NAME")
            {
                Decimal wrkstID = new Decimal(0);
                try
                {
                    if (value != null && value != DBNull.Value)
                    {
                        wrkstID = System.Convert.ToDecimal(value);
                    }
                    RWorkstation workstation = null;
                    // A zero ID, which DBNull also leaves in place, uses RWorkstation.Empty
                    // instead of a lookup, so the text is whatever Name that empty workstation
                    // carries.
                    if (wrkstID != new Decimal(0))
                    {
                        workstation = RWorkstation.GetWorkstation(wrkstID);
                    }
                    else
                    {
                        workstation = RWorkstation.Empty;
                    }
                    result = workstation.Name;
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
