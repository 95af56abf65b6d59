/*
 * Converts strings and integers into keySweep values. A string must exactly match a defined member
 * name. The integers 1, 2 and 3 map to Upper, Capital and Lower, and every other integer maps to
 * None. Any other input, and all conversion to other types, is left to the base TypeConverter.
 */
namespace QUARATOR.Controls.Xaml
{
    using System;
    using System.ComponentModel;
    using System.Globalization;

    public class KeySweepConverter : TypeConverter
    {
        #region Public Methods and Operators

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }

            if (sourceType == typeof(int))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            // Enum.IsDefined compares names case-sensitively, so a name written with different
            // letter case fails here and falls through to the base converter.
            if (value is string && Enum.IsDefined(typeof(keySweep), value))
            {
                return (keySweep)Enum.Parse(typeof(keySweep), value.ToString());
            }
 
            if (value is int)
            {
                // Values outside 1–3, such as 0, 4 or -1, take the default branch and become None
                // instead of failing.
                switch (Convert.ToInt32(value))
                {
                    case 1:
                        return keySweep.Upper;
                    case 2:
                        return keySweep.Capital;
                    case 3:
                        return keySweep.Lower;
                    default:
                        return keySweep.None;
                }
            }
 
            // This is reached by strings that name no member and by every type other than string
            // and int.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(
            ITypeDescriptorContext context,
            CultureInfo culture,
            object value,
            Type destinationType)
        {
            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion
    }
}
