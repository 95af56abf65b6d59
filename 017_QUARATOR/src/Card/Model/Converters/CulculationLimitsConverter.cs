/*
 * Turns a list of calculation limit codes into a list of labels for a one-way binding; converting
 * back throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace QUARATOR.Card.Model.Converters
{
    public class CulculationLimitsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Only a List<int> is accepted; any other value, including an int array, returns null.
            List<int> limits = value as List<int>;

            if (limits != null)
            {
                List<string> limitsforreturn = new List<string>();

                // Codes other than 0, 1 and 2 are dropped, so [0, 5, 2] gives two labels, standard
                // then minimum. An empty list gives an empty list.
                foreach (var item in limits)
                {
                    if (item == 0)
                        limitsforreturn.Add("Стандартный");
                    else if (item == 1)
                        limitsforreturn.Add("Максимальный");
                    else if (item == 2)
                        limitsforreturn.Add("Минимальный");
                }
                return limitsforreturn;
            }
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        
    }
}
