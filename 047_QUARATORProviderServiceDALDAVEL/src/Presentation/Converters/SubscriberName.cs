using System;
using System.Windows.Data;
using System.Globalization;

namespace QUARATOR.ProviderService.DALDAVEL.Presentation.Converters
{
    /// <summary>
    /// Преобразует ID подписчика и Сответствующую ему контактную информация в строку для отображения.
    /// Строка вида: SubscriberID (Contact)
    /// </summary>
    [ValueConversion(typeof(string), typeof(string))]
    class SubscriberName : IMultiValueConverter
    {
        /// <summary>
        /// Преобразует массив значений в строку с наименованием подписчика
        /// </summary>
        /// <param name="value">0 - ID подписчика, 1 - Контактная информация</param>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // The first element sets the prefix and every later element is appended in brackets,
            // so more than two values give "5 (a) (b)".
            string sSubscriberName = null;
            foreach (object v in value)
            {
                if (sSubscriberName == null)
                {
                    // A non-decimal or null first value gives an empty prefix rather than
                    // throwing, because ToString on an empty decimal? returns an empty string.
                    decimal? nSubscriberID = v as decimal?;
                    sSubscriberName = nSubscriberID.ToString();
                }
                else
                {
                    string sContact = v as string;
                    sSubscriberName = sSubscriberName + " (" + sContact + ")";
                }
            }

            // Returns null for an empty array, and a bare ID when only one value is bound.
            return sSubscriberName;
        }

        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; the bound ID and contact are never written back from the display
            // string.
            throw new NotSupportedException();
        }
    }
}
