/*
 * Turns a count and a treasure turnover into text with at most two decimals, multiplying by the
 * currency CRCF when the turnover is not a nominal register and its treasure category ID is 1.
 * Convert keeps the turnover and that choice in properties that ConvertBack reads, so ConvertBack
 * follows the latest Convert call.
 */
using System;
using System.Windows.Data;
using QUARATOR.Business.Financial;
using System.Globalization;

namespace QUARATOR.Financial.DALDAVEL.Applications.Converters
{
    class CountToSumInMinimalUnit : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            decimal? count = values[0] as decimal?;
            TreasureTurnover = values[1] as RTreasureTurnover;
            needConvert = false;
            if (TreasureTurnover != null)
            {
                if (TreasureTurnover.NominalRegister == false)
                {
                    if (TreasureTurnover.TypicalTreasure.Category.ID == 1)
                    {
                        needConvert = true;
                        decimal? sum;
                        // Count 3 with CRCF 100 shows "300"; a null count formats as an empty
                        // string.
                        sum = count * TreasureTurnover.TypicalTreasureState.TypicalTreasure.Currency.CRCF;

                        return String.Format("{0:0.##}", sum);
                    }
                }
            }


            return String.Format("{0:0.##}", count);
        }

        RTreasureTurnover TreasureTurnover { get; set; }
        bool needConvert { get; set; }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            object[] result = new object[2];

            // Empty text returns 0; "300" with CRCF 100 returns 3.
            decimal? count = new decimal? (0); 
            if (!string.IsNullOrEmpty(value.ToString()))
                count = new decimal?(System.Convert.ToDecimal(value.ToString()));                    

            if (needConvert)
            {
                result[0] = count / TreasureTurnover.TypicalTreasureState.TypicalTreasure.Currency.CRCF;
            }
            else
                result[0] = count;

            // The turnover goes back unchanged as the second bound value.
            result[1] = TreasureTurnover;
            return result;
        }
    }
}
