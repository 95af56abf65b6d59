/*
 * Resolves an image by name. The bound value's text is looked up as a public static property of
 * QUARATOR.Controls.Images, and that property's value is returned as an ImageSource.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Reflection;
using System.Globalization;
using QUARATOR.Common;
using QUARATOR.Data.Setup.DBStructure;


namespace QUARATOR.View.Converter
{
    /// <summary>
    /// Конвертер имени изображения в ImageSource
    /// </summary>    
    [ValueConversion(typeof(string), typeof(ImageSource))]
    public class RImageConverter : IValueConverter
    {
        #region IValueConverter Members        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }
            Type lTp = typeof(QUARATOR.Controls.Images);
            // The lookup is case-sensitive; an unknown name gives a null property and the
            // converter returns null.
            PropertyInfo lProp=lTp.GetProperty(value.ToString(), BindingFlags.Static | BindingFlags.Public);


            if (lProp != null)
            {
                try
                {
                    // A property of another type yields null through the as cast. An exception
                    // from the getter is logged through the environment protocol, and null is
                    // returned.
                    return lProp.GetValue(null, null) as ImageSource;
                }
                catch (System.Exception lE)
                {
                    REnvironment.Current.Protocol.PutExceptionMessage(lE);
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException() ;
        }
        #endregion
    }
}
