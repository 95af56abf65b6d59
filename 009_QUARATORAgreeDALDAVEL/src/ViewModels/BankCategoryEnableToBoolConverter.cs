/*
 * Decides whether the checkbox for one bank-product category stays enabled. values[0] is the item
 * as a CheckedNamedValue, and values[1] holds the scheme's RCategoryBankProduct flags. The result
 * is false only when the item's value parses to a category that BitUtility.BitGet finds in those
 * flags; otherwise it is true.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Agree.Agree;
using QUARATOR.Core;

namespace QUARATOR.Agree.DALDAVEL.ViewModels
{
    public class BankCategoryEnableToBoolConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = true;
            RCategoryBankProduct productScheme = default(RCategoryBankProduct);
            CheckedNamedValue value = null;
            if (values.Length > 0)
                value = values[0] as CheckedNamedValue;
            if (values.Length > 1 && values[1] is RCategoryBankProduct)
                productScheme = (RCategoryBankProduct)values[1];

            RCategoryBankProduct schemeValue = default(RCategoryBankProduct);
            bool isBitSet = false;
            
            if (value != null && value.Value != null)
            {
                // If TryParse fails, schemeValue is the enum's default and is still passed to
                // BitGet.
                Enum.TryParse(value.Value.ToString(), out schemeValue);
                isBitSet = BitUtility.BitGet(productScheme, schemeValue);
            }

            if (value != null)
            {
                if (isBitSet)
                {
                    result = false;
                }
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Bindings using this converter must be one-way, because any write-back throws.
            throw new NotSupportedException();
        }
    }
}
