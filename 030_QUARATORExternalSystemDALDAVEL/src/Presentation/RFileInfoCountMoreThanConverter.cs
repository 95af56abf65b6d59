using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;
using System.IO;

namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    /// <summary>
    /// Конвертер, сравнивающий количество сообщений в директории с проверочным значением
    /// </summary>
    [ValueConversion(typeof(List<FileInfo>), typeof(bool))]
    public class RFileInfoCountMoreThanConverter : IValueConverter
    {
        /// <summary>
        /// Конвертер, сравнивающий количество сообщений в директории с проверочным значением
        /// </summary>
        /// <param name="value">Массив объектов</param>
        /// <param name="targetType">Тип назначения</param>
        /// <param name="parameter">Параметр - проверяемое значение</param>
        /// <param name="culture">Контекст</param>
        /// <returns>Результат сравнения</returns>
        public object Convert(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            // Результат сравнения
            bool? bResult = null;

            // Проверочное значение
            long? nCount = null;
            long iCount;
            // Parsed the same way as in the limiting converter: a null or unparsable parameter
            // leaves nCount null, and the result is then false.
            if (parameter != null && long.TryParse(parameter.ToString(), out iCount))
            {
                nCount = iCount;
            }

            // Если массив задан
            if (value != null)
            {
                // Если задан тип массива
                if (value is List<FileInfo>)
                {
                    // Исходный массив
                    List<FileInfo> lstFileInfo = value as List<FileInfo>;

                    // Результат сравнения
                    bResult = ( nCount != null && lstFileInfo.Count > nCount );

                }
            }

            // Null only when value is not a List<FileInfo>. The comparison is strict: 5 files
            // against "3" gives true, and 3 against "3" gives false.
            return bResult;
        }

        #region IValueConverter Members

        object IValueConverter.ConvertBack(object value, Type targetTypes,
          object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way converter; bindings must not push values back.
            throw new NotSupportedException();
        }

        #endregion

    }
}
