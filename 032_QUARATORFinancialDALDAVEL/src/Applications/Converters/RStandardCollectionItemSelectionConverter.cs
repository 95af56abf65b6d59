using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Collection;
using System.Windows.Controls;

namespace QUARATOR.Financial.DALDAVEL.Applications.Converters
{
    /// <summary>
    /// Класс конвертер для отображения в контрол null значения
    /// </summary>
    public class RStandardCollectionItemSelectionConverter: IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Преобразует значение. 
        /// </summary>
        /// <returns>
        /// Преобразованное значение.
        /// </returns>
        /// <param name="value">Значение, произведенное по привязке источника.</param><param name="targetType">Тип целевого свойства привязки.</param><param name="parameter">Необходимый параметр преобразования.</param><param name="culture">Культура в качестве конвертера.</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a collection item, null included, is shown as the text "(нет)".
            object ret = value as RStandardCollectionItem;
            if (ret == null)
            {
                ret = "(нет)";
            }

            return ret;
        }

        /// <summary>
        /// Преобразует значение. 
        /// </summary>
        /// <returns>
        /// Преобразованное значение.
        /// </returns>
        /// <param name="value">Значение, которое требуется преобразовать.</param><param name="targetType">Тип, в который необходимо преобразовать.</param><param name="parameter">Необходимый параметр преобразования.</param><param name="culture">Культура в качестве конвертера.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object ret = null;

            // The "(нет)" entry reaches here as a ComboBoxItem and becomes null; any other
            // selection is passed back unchanged.
            if (value is ComboBoxItem)
            {
                ret = null;
            }
            else
            {
                ret = value;
            }

            return ret;
        }

        #endregion
    }
}
