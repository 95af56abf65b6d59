using System;
using System.Windows.Data;
using System.Windows;
using System.Reflection;

namespace QUARATOR.ViewModel.Core
{
    /// <summary>
    /// Класс. Конвертатор перечисления
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class EnumAtributeConverter : IValueConverter
    {
        /// <summary>
        /// Метод конвертирования
        /// </summary>
        /// <param name="value"> Значение для конвертации</param>
        /// <param name="targetType"> Тип в который необходимо сконвертировать ссылка на значение</param>
        /// <param name="parameter"> Необходимые дополнительные параметры для конвертации</param>
        /// <param name="culture"> Культура для конвертации</param>
        /// <returns> Результат конвертации</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Culture, target type and parameter are ignored. The result is always a string.
            return this.Convert(value);
        }

        /// <summary>
        /// Обработчик. Метод конвертирования
        /// </summary>
        /// <param name="value"> Значение для конвертации</param>
        /// <returns> Результат конвертации</returns>
        public object Convert(object value)
        {
            if (value != null)
            {
                Type type = value.GetType();
                // The field is found by the value's ToString name. A combined flags value such as
                // "A, B", or any non-enum value, finds no field and gives an empty string.
                FieldInfo fieldInfo = type.GetField(value.ToString());
                if (fieldInfo != null)
                {
                    DisplayStringAttribute[] attrs = (DisplayStringAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayStringAttribute), false);
                    // Only the first DisplayStringAttribute is used. An empty text falls back to
                    // the member name.
                    if ((attrs.Length > 0) && (!string.IsNullOrEmpty(attrs[0].Discription)))
                    {
                        return attrs[0].Discription;
                    }

                    return value.ToString();
                }
            }
            // Null, and values without a matching field, both give an empty string, never null.
            return string.Empty;
        }

        /// <summary>
        /// Метод обратного конвертирования. В данном случае вернет исключение
        /// System.Exception
        /// </summary>
        /// <param name="value"> Значение для конвертации</param>
        /// <param name="targetType"> Тип в который необходимо сконвертировать ссылка на значение</param>
        /// <param name="parameter"> Необходимые дополнительные параметры для конвертации</param>
        /// <param name="culture"> Культура для конвертации</param>
        /// <returns> Результат конвертации</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only. Two-way bindings through this converter always throw on write-back.
            throw new System.Exception("Cant convert back");
        }
    }
}
