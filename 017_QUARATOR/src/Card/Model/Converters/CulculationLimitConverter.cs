/*
 * Translates calculation limit codes 0, 1 and 2 into the standard, maximum and minimum labels for
 * binding, and turns those labels back into codes.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace QUARATOR.Card.Model.Converters
{
    public class CulculationLimitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Only a boxed int matches here. Null, a long, or any other int such as 3 falls
            // through to the error label.
            if (value is int)
            {
                int culclimit = (int)value;
                if (culclimit == 0)
                    return "Стандартный";
                if (culclimit == 1)
                    return "Максимальный";
                if (culclimit == 2)
                    return "Минимальный";
            }
            return "Ошибка конвертайии";
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws here; any text other than the three labels returns -1.
            string culclimit = value.ToString();
            if (culclimit == "Стандартный")
                return 0;
            if (culclimit == "Максимальный")
                return 1;
            if (culclimit == "Минимальный")
                return 2;
            else return -1;
        }
    }
}
