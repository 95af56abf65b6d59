/*
 * Formats an RStandardCollectionItem for display as its string ID and name joined by " - ", and
 * yields an empty string for anything else.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using QUARATOR.Collection;

    [ValueConversion(typeof(RStandardCollectionItem), typeof(string))]
    public class RStandardCollectionItemStringIdConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = string.Empty;
            if( value != null )
            {
                RStandardCollectionItem item = value as RStandardCollectionItem;
                // Null or any other type yields an empty string. For example, StringID "A1" and
                // Name "Main" give "A1 - Main".
                if( item != null )
                {
                    ret = item.StringID + " - " + item.Name;
                }
            }
            return ret;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
     
}
