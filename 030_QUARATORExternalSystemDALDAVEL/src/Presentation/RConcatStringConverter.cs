/*
 * Joins bound values into one display string separated by " - ". Strings, decimals and ints are
 * used, and anything else is dropped. Empty or null entries add nothing, so no stray separators
 * appear.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using System;
    using System.Windows.Data;

     /// <summary>
     /// Конвертер объединения строковых значений
     /// </summary>
     [ValueConversion(typeof(String), typeof(String))]
    internal class RConcatStringConverter: IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = string.Empty;
            foreach( object obj in value )
            {
                //Проверка на строку
                string cString = obj as string;
                if (String.IsNullOrEmpty(cString))
                {
                    // A value that is a null or empty string, or not a string at all, is tried
                    // first as a boxed decimal and then as a boxed int, each formatted with
                    // ToString().
                    if (obj as Nullable<decimal> != null)
                        cString = (obj as Nullable<decimal>).Value.ToString();
                }
                //Проверим на число
                if (String.IsNullOrEmpty(cString))
                {
                    if (obj as Nullable<int> != null)
                        cString = (obj as Nullable<int>).Value.ToString();
                }
                // The separator goes in only between kept parts, so {"A", 5m, null, 7} gives "A -
                // 5 - 7" and an empty array gives an empty string.
                if( !string.IsNullOrEmpty(cString) )
                {
                    if (ret.Length > 0)
                        ret += " - ";
                    ret += cString;
                }
            }
            return ret;
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
