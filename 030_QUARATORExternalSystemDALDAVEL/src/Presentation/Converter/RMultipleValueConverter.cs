/*
 * Two multi-binding converters reduce an array of bound values to one boolean, one by logical OR
 * and one by logical AND, each treating every entry that is not a boolean true as false.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation.Converter
{
    using System;
    using System.Windows.Data;

    internal class ArrayBooleansORConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool ret = false;
            foreach( object val in value )
            {
                // A null or non-bool entry casts to an empty nullable and counts as false. The
                // loop stops at the first true, and an empty array yields false.
                ret = ret || (val as Nullable<bool>).HasValue && (val as Nullable<bool>).Value;
                if (ret) break;
            }
            return ret;
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    internal class ArrayBooleansANDConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool ret = true;
            foreach (object val in value)
            {
                // The loop stops at the first entry that is not true, so {true, "x"} gives false,
                // while an empty array yields true.
                ret = ret && (val as Nullable<bool>).HasValue && (val as Nullable<bool>).Value;
                if (!ret) break;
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
