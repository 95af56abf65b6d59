/*
 * Turns an enum value into display text: the DisplayStringAttribute description on its member when
 * that description is present and non-empty, otherwise the member name.
 */
using System;
using System.Windows.Data;
using System.Reflection;
using QUARATOR.ViewModel.Core;


namespace QUARATOR.View.Converter
{
    /// <summary>
    /// Конвертер для enum
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(String))]
    public class EnumDisplayStringConverter : IValueConverter
    {
        #region IValueConverter Members        
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            string lRetVal = string.Empty;
            // A null value throws NullReferenceException here.
            Type lType = value.GetType();
            lRetVal = lType.GetEnumName(value); ;
            // The field is looked up by the ToString text. A value matching no single member, such
            // as an undefined number or a combination of flags, finds no field and returns the
            // GetEnumName result, which is null in that case.
            FieldInfo lFieldInfo = lType.GetField(value.ToString());
            if (lFieldInfo != null)
            {
                Object[] attrs = lFieldInfo.GetCustomAttributes(typeof(DisplayStringAttribute), true);
                if (attrs.Length > 0)
                {
                    DisplayStringAttribute lAtr = (DisplayStringAttribute)attrs[0];
                    lRetVal = !string.IsNullOrEmpty(lAtr.Discription) ? lAtr.Discription : lRetVal;
                }
            }
            return lRetVal;           
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
