/*
 * Turns a money sum into display text marked as surplus (Профицит) or deficit (Дефицит), with the
 * amount shown without its sign. A null value gives an empty string, and conversion back is not
 * supported.
 */
namespace QUARATOR.Financial.DALDAVEL.Applications.ViewModels
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// Конвертер позиции по корсчетам в запись 
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    public class CorrAccountPositionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string position_value = "";
            if (value != null)
            {
                var temp = value as QUARATOR.Business.Money.RSum;
                if (temp.Amount >= 0 && temp.Amount != null)
                {
                    position_value = "Профицит " + temp;
                }
                else
                {
                    // The bound sum is negated in place so its text is built from the unsigned
                    // amount, then negated back so the source object keeps its value; for example
                    // −150 is printed from 150 and restored to −150.
                    temp.Amount = -temp.Amount;
                    position_value = "Дефицит " + temp;
                    temp.Amount = -temp.Amount;
                }
            }

            return position_value;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
