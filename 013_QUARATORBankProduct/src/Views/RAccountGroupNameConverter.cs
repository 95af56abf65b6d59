/*
 * Turns an account type from the account scheme into display text for a one-way binding. Anything
 * that is null or not an IAccountType becomes an empty string.
 */
using System.Windows.Data;

namespace QUARATOR.BankProduct.Views
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using QUARATOR.ABS.Interfaces;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Financial;
    using QUARATOR.Core.Diagnostics;

    /// <summary>
    /// Конвертер для приведения счетов схемы счетов в наименование
    /// </summary>
    [ValueConversion(typeof(IAccountType), typeof(string))]
    internal class RAccountGroupNameConverter : IValueConverter
    {
        #region IValueConverter Members
        /// <summary>
        /// Конвертер для отображения 
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string sReturn=string.Empty;
            if (value != null)
            {
                IAccountType at = value as IAccountType;
                if (at != null)
                {
                    // ID 0 shows only the name. Other IDs add the ID in brackets, the comment, and
                    // АВТО when the opening mode is automatic. Example: name A, ID 7, comment c
                    // and auto mode give "A [7] c АВТО"; without auto mode the text ends with a
                    // trailing space.
                    if (at.ID == 0)
                    {
                        sReturn = at.Name;
                    }
                    else
                    {
                        sReturn = at.Name + " [" + at.ID + "] " + at.Comment + " " + ((at.OpenMode == ROpenAccountMode.Auto) ? "АВТО" : "");
                    }
                }
            }

            return sReturn;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            // Only conversion for display is supported.
            throw new NotSupportedException();
        }
        #endregion
    }
}
