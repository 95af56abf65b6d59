/*
 * Two converters that enable repayment fields according to the outstanding-sum calculation type.
 * They divide the ROutstandingSumCalcTypes members between the tariff field and the account field.
 * The value is unboxed directly, so a boxed value of another type throws InvalidCastException, and
 * ConvertBack throws NotImplementedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Collection;
using QUARATOR.BankProduct.Product;

namespace QUARATOR.BankProduct.Views
{
    /// <summary>
    /// Defaults to true, so null enables. Any non-null type other than TariffDebtAccount or TariffDebtAccountAndInterestAccountbalance disables.
    /// </summary>
    [ValueConversion(typeof(ROutstandingSumCalcTypes), typeof(Boolean))]
    internal class RIsTariffTypeEnabledConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = true;

            if (value != null)
            {
                ROutstandingSumCalcTypes type = (ROutstandingSumCalcTypes)value;
                // For TariffDebtAccount the first inequality is false, so the result stays true;
                // InterestDebtAccount satisfies both inequalities and gives false.
                if (type != ROutstandingSumCalcTypes.TariffDebtAccount && type != ROutstandingSumCalcTypes.TariffDebtAccountAndInterestAccountbalance)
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
    /// Enabled for the interest debt types and TariffDebtAccountAndInterestAccountbalance, which is the only type that enables both this field and
    /// the tariff type.
    /// </summary>
    [ValueConversion(typeof(ROutstandingSumCalcTypes), typeof(Boolean))]
    internal class RIsAccountTwoTypeEnabledConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null starts and stays false here, while the tariff converter gives true for null, so
            // with no type bound only the tariff field is enabled.
            Boolean retValue = false;

            if (value != null)
            {
                ROutstandingSumCalcTypes type = (ROutstandingSumCalcTypes)value;
                if (type == ROutstandingSumCalcTypes.InterestDebtAccount || type == ROutstandingSumCalcTypes.InterestDebtAccountAndBalanceInterestAccountBalance || type == ROutstandingSumCalcTypes.TariffDebtAccountAndInterestAccountbalance)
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
