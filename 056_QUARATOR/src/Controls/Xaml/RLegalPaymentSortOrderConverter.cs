/*
 * Converts between the stored sort-order code and an item of the PP_PAYMENT_SORTS_SPECIFY_ORDER
 * standard collection, using the item whose ID is 0 to mean that no code is set.
 */
using System;
using System.Linq;
using System.Windows.Data;
using QUARATOR.Collection;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Common; 

namespace QUARATOR.Controls.Xaml
{
    /// <summary>
    /// Конвертор, который преобразует закодированную сортировку для
    /// платёжного ордера, который ссылается на шаблон. Если пользователь
    /// не установил ссылку, тогда используется сортировка, которая установлена
    /// в документе.
    /// </summary>
    [ValueConversion(typeof(RStandardCollectionItem), typeof(decimal?))]
    public class RLegalPaymentSortOrderConverter: IValueConverter
    {
        #region IValueConverter Members
      
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            RStandardCollection ss = RStandardCollectionPull.GetStandardCollection(
                   RStandardCollectionTypes.PP_PAYMENT_SORTS_SPECIFY_ORDER, true);

            // The item with ID 0 is the default shown for a null code.
            RStandardCollectionItem x = ss.Where(p => p.ID == 0).FirstOrDefault() as RStandardCollectionItem;
            if (value != null)
            {
                // The code is parsed from its string form, and a value that is not an integer
                // makes int.Parse throw. For example, 3 selects the item with ID 3, and a code
                // with no matching item yields null.
                int? cod = int.Parse(value.ToString());
				if (cod != null)
			        x = ss.Where(p => p.ID == cod.Value).FirstOrDefault() as RStandardCollectionItem;
            
            }
            return x;
            
        
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The reverse of Convert: the item with ID 0, or any value that is not an item,
            // becomes null, so a null code shows the ID 0 item and choosing that item writes null
            // back.
            decimal? orderPayment = null;
            if (value != null)
            {
                RStandardCollectionItem item = value as RStandardCollectionItem;
                if ((item != null) && (item.ID != 0))
                {
                    orderPayment = item.ID;
                }
            }
            return orderPayment;
        }
        #endregion
    }
}
