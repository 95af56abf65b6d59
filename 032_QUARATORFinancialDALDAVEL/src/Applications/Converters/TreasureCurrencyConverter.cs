namespace QUARATOR.Financial.DALDAVEL.Applications.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using QUARATOR.Business.Financial;
    using QUARATOR.Core;
    
    /// <summary>
    /// IValueConverter. От статьи движения ДС получить для вывода 
    /// на экран трезор или валюту, для которых она определена.
    /// </summary>
    class TreasureCurrencyConverter : IValueConverter
    {
        /// <summary>
        /// IValueConverter.Convert
        /// </summary>
        /// <param name="value">Статья движения ДС</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(
            object value, 
            Type targetType, 
            object parameter, 
            CultureInfo culture)
        {
            // Any value that is not an RTypicalTreasure, including null, falls through to a null
            // result.
            var rtypicalTreasure = value as RTypicalTreasure;
            if (rtypicalTreasure != null) 
            {
                // Значение статаьи трезора для валюты:
                if (rtypicalTreasure.Currency != null)
                {
                    // ID 0 marks an item that is not saved; it shows the placeholder instead of
                    // the currency.
                    if (rtypicalTreasure.ID == 0)
                    {
                        // Будем выводить значение для старых данных:
                        // <Значение по умолчанию>
                        return "<Не задана>";
                    }

                    // The currency is shown as its short name, a space, then its full name.
                    return rtypicalTreasure.Currency.ShortName + " " +
                        rtypicalTreasure.Currency.Name;
                }

                // Значение статаьи трезора для зологого слитка:
                if (rtypicalTreasure.Unit != null)
                {
                    // The same ID 0 placeholder rule applies to unit-based items such as bullion.
                    if (rtypicalTreasure.ID == 0)
                    {
                        // Будем выводить значение для старых данных:
                        // <Значение по умолчанию>
                        return "<Не задана>";
                    }

                    // Currency is checked first, so an item with both a currency and a unit shows
                    // the currency.
                    return rtypicalTreasure.Unit.Name;
                }
            }

            // An item with neither a currency nor a unit shows nothing.
            return null;
        }

        /// <summary>
        /// IValueConverter.ConvertBack
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only one-way binding is supported; a two-way binding throws here.
            throw new NotSupportedException();
        }
    }
}
