/*
 * Formats a nullable decimal amount for a WPF multi-binding. The first bound value is the amount
 * and the second chooses the precision, and a missing or non-decimal amount is shown as zero.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using QUARATOR.Core;

namespace QUARATOR.Financial.DALDAVEL.Applications.Converters
{
    class RTotalAmountFormat : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            decimal? amount = values[0] as decimal?;
            bool? isCash = values[1] as bool?;

            // Only an exact true picks N2, and false, null or a non-bool value fall to N0, so
            // 1234.56 shows as "1,234.56" or "1,235" under an en-US thread culture, since ToString
            // ignores the culture argument.
            if (isCash == true)
            {
                return 
                (amount ?? 0).ToString("N2");
            }
            else
            {
                
                return (amount ?? 0).ToString("N0");
            }
        }

        /// <summary>
        /// Display-only, so editing back through this binding throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("Not implemented");
        }

        #endregion

        
    }



}
