/*
 * Turns a bound value into the name of a matching RObjectStandardTypes member, or into an empty
 * string. Conversion back always yields null.
 */
using System;
using System.Windows.Data;
using QUARATOR.Core.RBase;
using System.Globalization;
using QUARATOR.Core.Standard;
using QUARATOR.Core;

namespace QUARATOR.View.Converter
{
    /// <summary>
    /// 类型ID转标准名称，若不是标准转换，则返回空字符串
    /// </summary>
    public class RTypeID2NameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string strResult = String.Empty;
            RObjectStandardTypes type;
            // The value's text is parsed, so a numeric string also succeeds. A number with no
            // named member, e.g. "99", parses and comes back as "99". Name matching is
            // case-sensitive.
            if (value != null &&  Enum.TryParse<RObjectStandardTypes>(value.ToString(), out type))
            {
                strResult = type.ToString();
            }
            return strResult;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            // Binding back is not supported, so null is returned.
            return null;
        }
    }
}
