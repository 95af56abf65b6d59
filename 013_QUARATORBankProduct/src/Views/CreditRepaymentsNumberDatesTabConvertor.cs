/*
 * Two converters keyed on RDateCorrectionMethodsExtended for the repayment dates tab. One picks
 * the label text of the limit field, and the other tells whether a correction method is chosen.
 * None gives the limit field its own label and makes the Boolean false.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.BankProduct.Product;
using QUARATOR.Core;

namespace QUARATOR.BankProduct.Views
{
    /// <summary>
    /// Returns one label for None, another for MinimalTime, and a shared label for Budget300_306,
    /// MultipleMake_281 and MultipleMake_350. Null or any other member returns String.Empty.
    /// </summary>
    [ValueConversion(typeof(RDateCorrectionMethodsExtended), typeof(String))]
    internal class RDateCorrectionLimitFieldNameConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String retValue = String.Empty;

            if (value != null)
            {
                RDateCorrectionMethodsExtended methodType = (RDateCorrectionMethodsExtended)value;
                if (methodType == RDateCorrectionMethodsExtended.None)
                {
                    retValue = "Предельный период, в днях:";
                }
                else if (methodType == RDateCorrectionMethodsExtended.MinimalTime)
                {
                    retValue = "Минимальный период, в днях:";
                }
                else if (methodType == RDateCorrectionMethodsExtended.Budget300_306 ||
                        methodType == RDateCorrectionMethodsExtended.MultipleMake_281 ||
                        methodType == RDateCorrectionMethodsExtended.MultipleMake_350)
                {
                    retValue = "Максимальный период, в днях:";
                }
            }

            return retValue;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Starts from true, so null counts as selected; only None gives false.
    /// </summary>
    [ValueConversion(typeof(RDateCorrectionMethodsExtended), typeof(Boolean))]
    internal class RDateCorrectionMethodSelectedConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = true;
            
            if (value != null)
            {
                RDateCorrectionMethodsExtended methodType = (RDateCorrectionMethodsExtended)value;
                if (methodType == RDateCorrectionMethodsExtended.None)
                {
                    retValue = false;
                }
            }
            
            return retValue;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
