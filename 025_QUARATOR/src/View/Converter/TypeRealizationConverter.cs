/*
 * Binding converter that answers one of two questions about an ITypeRealization, chosen by the
 * converter parameter. For ISSTANDARDENABLED it returns whether the standard setting may be
 * edited. For NAMEENABLED it returns whether the name may be edited. Both answers are boxed bools.
 * It returns null when the value is not an ITypeRealization, when the parameter is null, or when
 * the parameter names neither question. Conversion back always yields null.
 */
using System;
using System.Windows.Data;
using QUARATOR.Business.TypeManager;
using QUARATOR.Common;

namespace QUARATOR.View.Converter
{
    /// <summary>
    /// 类型实现转换器，如果需要做转换，将转换效果传递到参数中
    /// </summary>
    public class TypeRealizationConverter : IValueConverter 
    {
        /// <summary>
        /// 转换方法，传入ITypeRealization对象
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;
            object convertValue = null;
            ITypeRealization realization = value as ITypeRealization;
            if (realization != null)
            {
                if (parameter != null)
                {
                    // Upper-casing makes the parameter case-insensitive, so "IsStandardEnabled"
                    // matches.
                    string convertToType = System.Convert.ToString(parameter).ToUpper();
                    if (convertToType == "ISSTANDARDENABLED")
                    {
                        //是否标准
                        if (realization.New)
                        {
                            // Only a new realization can get true. The checks below run in order
                            // and give true only if the parent is absent or standard, the
                            // realization itself is standard, and debug mode is on.
                            result = true;
                            if (realization.ParentRealization != null && !realization.ParentRealization.IsStandard)
                            {
                                //如果父是非标准的，自己就不是标准的
                                result = false;
                            }
                            else if (!realization.IsStandard)
                            {
                                //如果自己不是标准的
                                result = false;
                            }
                            else if ((REnvironment.Current.IsDebug) == false)
                            {
                                //不是调试模式
                                result = false;
                            }
                        }
                        // An existing realization reaches here with false, not null.
                        convertValue = result;
                    }
                    else if (convertToType == "NAMEENABLED")
                    {
                        //名称是否可编辑
                        result = realization.IsRoot;
                        // The name is editable only for a root realization.
                        convertValue = result;
                    }
                }
            }
            // Null for any input that neither branch handled.
            return convertValue;
        }

        #region IValueConverter 成员


        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding back is not supported, so null is returned.
            return null;
        }

        #endregion
    }
}
