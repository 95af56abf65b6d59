/*
 * One converter that gives false only when the bound IStandardCollectionItem has a StringID equal
 * to String.Empty. Null input, non-item objects and any other StringID, including a null one, give
 * true. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Collection;

namespace QUARATOR.BankProduct.Views
{
    [ValueConversion(typeof(IStandardCollectionItem), typeof(Boolean))]
    internal class RIsPeriodOfRepaymentCreditsNotToEndAgreeConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = true;

            if (value != null)
            {
                IStandardCollectionItem item = value as IStandardCollectionItem;
                if (item != null && item.StringID == String.Empty)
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
