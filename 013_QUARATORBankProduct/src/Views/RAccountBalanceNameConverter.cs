/*
 * Turns several bound values into one display name for a balance account, picking the first value
 * that yields non-empty text. Each value is tested in turn as a boolean flag, then as an account
 * type, then as a plan account. The loop stops at the first non-empty result, and a null or empty
 * array gives an empty string.
 */
using System;
using System.Windows.Data;

namespace QUARATOR.BankProduct.Views
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using QUARATOR.ABS.Interfaces;
    using QUARATOR.Business.Core;
    using QUARATOR.Business.Financial;

    /// <summary>
    /// Конвертер наименовений для визуализации остаточных счетов
    /// </summary>
    [ValueConversion(typeof(IObject), typeof(string))]
    internal class RAccountBalanceNameConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        /// <summary>
        /// Конвертер для отображения
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] value, Type targetType, object parameter,
           CultureInfo culture)
        {
            string sReturn=string.Empty;
            if (value != null)
            {
                foreach (object item in value)
                {
                    if (item != null)
                    {

                        // A boxed true is checked before the type checks and takes precedence over
                        // them. False or a non-boolean value falls through to the type checks.
                        bool? fl = item as bool?;
                        IAccountingPlanAccount planAccount = item as IAccountingPlanAccount;
                        IAccountType at = item as IAccountType;

                        if (fl == true)
                        {
                            sReturn = "Ссылка на счёт другого договора";
                        }
                        else if (at != null)
                        {
                            // ID 0 shows the bare name, and any other ID gives the link text with
                            // the name and ID. Example: name A and ID 5 give link text ending in
                            // "A [5]".
                            if (at.ID == 0)
                            {
                                sReturn = at.Name;
                            }
                            else
                            {
                                sReturn = string.Format("Ссылка на другой счёт договора {0} [{1}]", at.Name, at.ID);
                            }
                        }
                        else if (planAccount != null)
                        {
                            sReturn = planAccount.Name;
                        }

                        // Stopping here gives earlier values priority. A value that produces empty
                        // text, such as false, lets the next value be tried.
                        if (! string.IsNullOrEmpty(sReturn))
                        {
                            break;
                        }
                
                    }
                }
            }

            return sReturn;
        }
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion works in one direction only, so bindings using this converter must be
            // one-way.
            throw new NotSupportedException();
        }
        #endregion
    }
}
