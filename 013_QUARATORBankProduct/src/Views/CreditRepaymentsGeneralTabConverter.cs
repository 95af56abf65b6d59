/*
 * Converters for the general repayment tab that map the selected repayment schedule item to a
 * Boolean or a Visibility, plus one that maps a rounding type to a Boolean. Schedule items are
 * compared by integer ID, either with RLoanRepaymentSchedule members cast to Int32 or with the
 * literal IDs 4 and 3. The Visibility converters start from Collapsed, so null or an object that
 * is not an IStandardCollectionItem hides the element. ConvertBack throws NotImplementedException
 * in every class.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Collection;
using QUARATOR.BankProduct.Product;
using QUARATOR.Core;

namespace QUARATOR.BankProduct.Views
{
    /// <summary>
    /// True only when the item's ID equals (Int32)RLoanRepaymentSchedule.Annuity; null, a non-item
    /// object and any other ID give false.
    /// </summary>
    [ValueConversion(typeof(IStandardCollectionItem), typeof(Boolean))]
    internal class RIsAnnuityScheduleTypeConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;
            
            if (value != null)
            {
                IStandardCollectionItem item = value as IStandardCollectionItem;
                if (item != null)
                {
                    if (item.ID == (Int32)RLoanRepaymentSchedule.Annuity)
                    {
                        retValue = true;
                    }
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
    /// Visible only for an item whose ID is 4. Every other ID, null and non-item values give
    /// Collapsed, which also removes the element from layout.
    /// </summary>
    [ValueConversion(typeof(IStandardCollectionItem), typeof(System.Windows.Visibility))]
    internal class RIsAnnuityScheduleTypeVisibilityConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.Visibility retVal = System.Windows.Visibility.Collapsed;

            if (value != null)
            {
                IStandardCollectionItem it = value as IStandardCollectionItem;
                if (it != null)
                {
                    if (it.ID == 4)
                    {
                        retVal = System.Windows.Visibility.Visible;
                    }
                }
            }

            return retVal;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Same pattern keyed on ID 3: an item with ID 3 is Visible, while an item with ID 4 is
    /// Collapsed here.
    /// </summary>
    [ValueConversion(typeof(IStandardCollectionItem), typeof(System.Windows.Visibility))]
    internal class RIsLoanEqualInstallmentsTypeVisibilityConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            System.Windows.Visibility retVal = System.Windows.Visibility.Collapsed;

            if (value != null)
            {
                IStandardCollectionItem it = value as IStandardCollectionItem;
                if (it != null)
                {
                    if (it.ID == 3)
                    {
                        retVal = System.Windows.Visibility.Visible;
                    }
                }
            }

            return retVal;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Starts from true; only an item whose ID equals (Int32)ByGraphicDebt gives false, and null or
    /// a non-item object keeps true.
    /// </summary>
    [ValueConversion(typeof(IStandardCollectionItem), typeof(Boolean))]
    internal class RIsGoodScheduleTypeForRoundingSumConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = true;
            
            if (value != null)
            {
                IStandardCollectionItem item = value as IStandardCollectionItem;
                if (item != null && item.ID == (Int32)(RLoanRepaymentSchedule.ByGraphicDebt))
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

    /// <summary>
    /// Null input skips the unboxing and leaves the result false.
    /// </summary>
    [ValueConversion(typeof(RMethodOfCreditTypes), typeof(Boolean))]
    internal class RIsSeparateRoundingSummInScheduleEnableConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;

            if (value != null)
            {
                // The value is unboxed as RScheduleSumRoundingTypes; a boxed value of any other
                // type throws InvalidCastException. The result is true unless the value is
                // None.
                RScheduleSumRoundingTypes it = (RScheduleSumRoundingTypes)value;

                if (it != RScheduleSumRoundingTypes.None)
                {
                    retValue = true;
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
