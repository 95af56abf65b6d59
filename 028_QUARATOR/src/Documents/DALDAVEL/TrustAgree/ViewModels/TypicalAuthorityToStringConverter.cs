/*
 * Formats a typical trust-agreement authority as its ID and Name for a WPF binding, with "- Не
 * задано -" for null or any other type. ConvertBack returns its input as is.
 */
using System;

using System.Windows.Data;
using System.Globalization;

using QUARATOR.Core;
using QUARATOR.Business.TrustAgree;
using QUARATOR.Common;
using QUARATOR.Collection;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.ViewModels
{
    /// <summary>
    /// Конвертер для вывода Типового полномочия в текст
    /// </summary>
    public class TypicalAuthorityToStringConverter : IValueConverter
    {
        #region Члены IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = "- Не задано -";
            RTypicalTrustAgreeAuthority item = value as RTypicalTrustAgreeAuthority;
            if (item != null)
            {
                // ID 12 and Name "Подпись" give "12, Подпись". String.Format here uses the current
                // culture, not the culture argument.
                result = String.Format("{0}, {1}", item.ID, item.Name);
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
