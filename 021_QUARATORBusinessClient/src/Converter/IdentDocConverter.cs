/*
 * Maps an identity document type id to its name or short name, looked up in the shared
 * RClientIdentDocTypeCollection. The parameter picks "NAME", which is the default when empty, or
 * "SHORTNAME", case-insensitively; any other parameter gives null.
 */
using System;
using System.Globalization;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace QUARATOR.Business.Client.Converter
{
    public class IdentDocConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            Object result = null;

            String param = parameter as String;

            Decimal identDocTypeID = 0;

            if (String.IsNullOrEmpty(param))
            {
                param = "NAME";
            }
            else
            {
                param = param.ToUpper();
            }

            if (value != null && value != DBNull.Value)
            {
                // The sign is dropped, so -5 and 5 resolve to the same type. Null, DBNull or 0
                // leave the id at 0, and the method returns null without any lookup.
                identDocTypeID = Math.Abs(System.Convert.ToDecimal(value));
            }

            if (identDocTypeID > 0)
            {
                RClientIdentDocTypeCollection list = RClientIdentDocTypeCollection.ClientIdentDocTypeCollection;

                RClientIdentDocType identDocType = list.Find(identDocTypeID);

                if (param == "NAME")
                {
                    result = identDocType.Name;
                }
                else
                    if (param == "SHORTNAME")
                    {
                        result = identDocType.ShortName;
                    }
            }

            return result;
        }

        public Object ConvertBack(Object value, Type targetTypes, Object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
