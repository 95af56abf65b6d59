/*
 * Three converters that decide whether interest schedule fields are enabled, based on the selected
 * schedule item. Each compares the item's ID with RDailySheduleMethods members cast to Int32. Each
 * starts from true and turns false only for its listed methods, so null input or an object that is
 * not an IStandardCollectionItem leaves the field enabled. Arbitrary disables both the periods
 * field and the date correction field. The two FixedInterestPeriod methods disable both the
 * periods field and the fix-period field. ConvertBack throws in every class.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Collection;
using QUARATOR.BankProduct.Product;

namespace QUARATOR.BankProduct.Views
{
    /// <summary>
    /// The periods field is disabled for Arbitrary and for both FixedInterestPeriod methods: an
    /// item whose ID equals (Int32)Arbitrary gives false.
    /// </summary>
    [ValueConversion(typeof(IStandardCollectionItem), typeof(Boolean))]
    internal class RIsGoodInterestScheduleTypeForPeriodsConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = true;

            if (value != null)
            {
                IStandardCollectionItem item = value as IStandardCollectionItem;
                if (item != null)
                {                    
                    // The enum is cast to Int32 because the item carries a plain integer ID, so
                    // the enum's numeric values must match the IDs of the collection items.
                    if (item.ID == (Int32)(RDailySheduleMethods.Arbitrary) ||
                        item.ID == (Int32)(RDailySheduleMethods.FixedInterestPeriodAndMaximumPeriodOfRepayment) ||
                        item.ID == (Int32)(RDailySheduleMethods.FixedInterestPeriodAndPeriodOfRepayment))
                    {
                        retValue = false;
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
    /// Only Arbitrary disables the date correction method field; every other ID keeps it enabled.
    /// </summary>
    [ValueConversion(typeof(IStandardCollectionItem), typeof(Boolean))]
    internal class RIsGoodInterestScheduleTypeForDateCorrectionMethodConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = true;

            if (value != null)
            {
                IStandardCollectionItem item = value as IStandardCollectionItem;
                if (item != null && item.ID == (Int32)(RDailySheduleMethods.Arbitrary))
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
    /// Disabled for the two FixedInterestPeriod methods; unlike the periods field, this field stays
    /// enabled for Arbitrary.
    /// </summary>
    [ValueConversion(typeof(IStandardCollectionItem), typeof(Boolean))]
    internal class RIsGoodScheduleTypeForSetInterestFixPeriodConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = true;

            if (value != null)
            {
                IStandardCollectionItem item = value as IStandardCollectionItem;
                if (item != null)
                {
                    if (item.ID == (Int32)(RDailySheduleMethods.FixedInterestPeriodAndMaximumPeriodOfRepayment) ||
                        item.ID == (Int32)(RDailySheduleMethods.FixedInterestPeriodAndPeriodOfRepayment))
                    {
                        retValue = false;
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
}
