/*
 * Turns a stored edit-group ID, held as a nullable decimal, into that group's name for display. A
 * non-zero value is cast to int and matched by ID in the edit-group user collection. Null, zero or
 * a non-decimal value gives an empty string, and converting back always returns null.
 */
using System;
using System.Linq;
using System.Windows.Data;
using QUARATOR.Collection;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Converters
{
    internal class DecimalQToAdressTypeEditGroupsConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            decimal? decimal_value = value as decimal?;
            if (decimal_value != null && decimal_value.HasValue && decimal_value.Value!=0)
            {
                IUserCollection userCollection = null;
                userCollection = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AdressTypeEditGroup);
                // The cast truncates, so 12.9 looks up ID 12; the ID must be present in the
                // collection, because indexing an empty result throws.
                var res = from entry in userCollection where entry.ID == (int)decimal_value.Value select entry;
                return res.ToList()[0].Name;
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
