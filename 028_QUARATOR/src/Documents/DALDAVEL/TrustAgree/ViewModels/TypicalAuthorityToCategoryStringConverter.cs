/*
 * Shows the category name of a typical trust-agreement authority in a WPF binding. ConvertBack
 * returns its input as is.
 */
using System;

using System.Windows.Data;
using System.Globalization;
using System.ComponentModel;

using QUARATOR.Core;
using QUARATOR.Business.TrustAgree;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.ViewModels
{
    /// <summary>
    /// Конвертер для вывода категории Типового полномочия в текст
    /// </summary>
    public class TypicalAuthorityToCategoryStringConverter : IValueConverter
    {
        #region Члены IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = "- Не задана -";
            RTypicalTrustAgreeAuthority item = value as RTypicalTrustAgreeAuthority;
            if (item != null)
            {
                // Both checks are needed: an authority may have no Category, and then the "- Не
                // задана -" placeholder stays instead of reading Name from null.
                if (item.Category != null)
                    result = String.Format("{0}", item.Category.Name);
            }
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
        #endregion
    }
}
