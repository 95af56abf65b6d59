/*
 * One-way WPF binding converter that turns an owner status ID into the owner type's name through
 * OwnerTypes.FindByID. Only a boxed decimal above zero is looked up. Null, zero, negative values
 * such as the -1 placeholder, and values of other types all show "<не задан>". ConvertBack throws.
 */
using System;
using System.Windows.Data;
using QUARATOR.Common;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using QUARATOR.View.Core.Converters;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Converters
{
    internal class MemberStatusConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal? dValue = value as decimal?;
            if (dValue != null && dValue.HasValue && dValue.Value > 0)
            {
                return OwnerTypes.FindByID(dValue.Value).Name;
            }
            return "<не задан>";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
