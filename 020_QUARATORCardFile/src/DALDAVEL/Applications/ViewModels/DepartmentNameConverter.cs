/*
 * Builds the display text for a department from a multi-binding. The first value should be an
 * IDepartment and the optional second a dictionary from department ID to a code. The result is
 * "Name (ID)", or only the name for RDepartment.Empty. A dictionary entry for the ID replaces that
 * text. A missing or wrongly typed first value gives an empty string, and ConvertBack is not
 * supported.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    public class DepartmentNameConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = string.Empty;
            IDepartment dep = null;
            Dictionary<decimal, string> obchCodeDict = null;

            if (values.Length > 0)
            {
                dep = values[0] as IDepartment;
            }
            if (values.Length > 1)
            {
                obchCodeDict = values[1] as Dictionary<decimal, string>;
            }

            if (dep != null)
            {
                // For example, a department named "Central" with ID 12 gives "Central (12)".
                ret = dep.Name + (dep == RDepartment.Empty ? string.Empty : " (" + dep.ID.ToString() + ")");
                if (obchCodeDict != null)
                {
                    string obchCode = string.Empty;
                    // On a hit, the code replaces the whole text rather than being appended, so
                    // "Central (12)" with an entry "C12" shows just "C12".
                    if (obchCodeDict.TryGetValue(dep.ID, out obchCode))
                    {
                        ret = obchCode;
                    }
                }
            }

            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
