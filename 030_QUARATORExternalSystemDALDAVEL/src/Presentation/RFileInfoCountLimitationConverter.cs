using System;
using System.Collections.Generic;
using System.Windows.Data;
using System.Globalization;
using System.IO;

namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    /// <summary>
    /// Конвертер ограничения на количество выводимых элементов массива файлов
    /// </summary>
    [ValueConversion(typeof(List<FileInfo>), typeof(List<FileInfo>))]
    public class RFileInfoCountLimitationConverter : IValueConverter
    {
        /// <summary>
        /// Конвертер
        /// </summary>
        /// <param name="value">Массив объектов</param>
        /// <param name="targetType">Тип назначения</param>
        /// <param name="parameter">Параметр - максимальное количество</param>
        /// <param name="culture">Контекст</param>
        /// <returns>Массив</returns>
        public object Convert(object value, Type targetType,
          object parameter, System.Globalization.CultureInfo culture)
        {
            // Массив для возвращаемого значения
            List<FileInfo> lstResult = null;

            // Максимальное количество выводимых элементов массива
            long? nCount = null;
            // The parameter goes through ToString, so either a string such as "10" or a boxed
            // number works. A null or unparsable parameter leaves nCount null, which means no
            // limit.
            long iCount;
            if( parameter != null && long.TryParse(parameter.ToString(),out iCount) )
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

                    // Если указан предел
                    if (nCount != null)
                    {
                        // Если количество элементов массива > предела
                        if (lstFileInfo.Count > nCount && nCount != null)
                        {
                            // Создадим массив возвращаемого объекта
                            lstResult = new List<FileInfo>();

                            // The counter is long, so it compares with nCount without a cast.
                            long j = 0;

                            // Переносим необходимое количество элементов
                            foreach (FileInfo fi in lstFileInfo)
                            {
                                // Добавляем в результирующий массив
                                lstResult.Add(fi);

                                // Выход по достижению предела
                                j++;
                                // The check runs after Add, so the result holds exactly nCount
                                // items. For example, a limit of 3 on 5 files returns the first 3
                                // in their original order.
                                if (j >= nCount)
                                {
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // At or under the limit, the original list instance is returned, not a
                            // copy.
                            lstResult = lstFileInfo;
                        }
                    }
                    else
                    {
                        lstResult = lstFileInfo;
                    }
                }
            }

            // Null when value is null or is not a List<FileInfo>.
            return lstResult;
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
