/*
 * Shows a standard collection item as its FullName in a WPF binding, and ConvertBack hands the
 * value back unchanged.
 */
using System;
using System.Windows.Data;
using System.Globalization;

using QUARATOR.Core;
using QUARATOR.Collection;

namespace QUARATOR.Documents.DALDAVEL.TrustAgree.ViewModels
{
    /// <summary>
    /// Конвертер для вывода преименования стандартной коллекции в текст
    /// </summary>
    public class StandartCollectionItemToStringConverter: IValueConverter
    {
        #region Члены IValueConverter
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string result = "- Не задан -";
            IStandardCollectionItem item = value as IStandardCollectionItem;
            // An ID of 0 or less counts as unset, so such an entry shows "- Не задан -" even
            // though it is a real item object.
            if (item != null && item.ID > 0)
            {
                result = item.FullName;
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
