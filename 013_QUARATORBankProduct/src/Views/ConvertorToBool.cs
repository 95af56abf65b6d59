/*
 * Six one-way WPF value converters that turn a bound product setting into a Boolean. Each Convert
 * starts from false, returns false for null input, and sets true only when its single test passes.
 * That test is an enum compared with one member, an interface cast followed by a property check,
 * or a numeric code match. Enum converters unbox the value directly, so a boxed value of another
 * type throws InvalidCastException. Interface converters use 'as' instead, so an object of the
 * wrong type gives false. ConvertBack throws NotImplementedException in every class, so bindings
 * that write back to the source cannot use these converters.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.BankProduct.Product;
using QUARATOR.Core;
using QUARATOR.Collection;
using QUARATOR.BankProduct.DALDAVEL.ViewModels;

namespace QUARATOR.BankProduct.Views
{
    /// <summary>
    /// Returns true for every non-null RPosibleLinkingCard value except Only; null and Only both
    /// give false.
    /// </summary>
    [ValueConversion(typeof(RProductAccount), typeof(Boolean))]
    internal class RPossibleLinkCardToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;

            if (value != null)
            {
                // Unboxing needs a boxed RPosibleLinkingCard; a value of any other type throws
                // here instead of giving false.
                RPosibleLinkingCard it = (RPosibleLinkingCard)value;

                if (it != RPosibleLinkingCard.Only)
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

    /// <summary>
    /// True only when the bound object implements IAccountType and its OpenMode is Manual; null,
    /// any other object and any other open mode give false.
    /// </summary>
    [ValueConversion(typeof(QUARATOR.Business.Financial.IAccountType), typeof(Boolean))]
    internal class RIsAutoOpenAccountTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;

            if (value != null)
            {
                // 'as' yields null for an object that is not an IAccountType, so a wrong source
                // object gives false instead of throwing.
                QUARATOR.Business.Financial.IAccountType item = value as QUARATOR.Business.Financial.IAccountType;
                if (item != null && item.OpenMode == QUARATOR.Business.Financial.ROpenAccountMode.Manual)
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

    /// <summary>
    /// True when the bound IShema has a non-zero ID: an ID of 7 gives true, and an ID of 0 gives
    /// false. Null or a non-IShema value also gives false.
    /// </summary>
    [ValueConversion(typeof(QUARATOR.Business.Agree.IShema), typeof(Boolean))]
    internal class RIsSchemaExistToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;

            if (value != null)
            {
                QUARATOR.Business.Agree.IShema item = value as QUARATOR.Business.Agree.IShema;
                if (item != null && item.ID != 0)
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

    /// <summary>
    /// True only for the AccountType member; every other member and null give false.
    /// </summary>
    [ValueConversion(typeof(RAccountInterestMethodsBeyondPeriod), typeof(Boolean))]
    internal class RAccountInterestMethodsBeyondPeriodToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;

            if (value != null)
            {
                RAccountInterestMethodsBeyondPeriod it = (RAccountInterestMethodsBeyondPeriod)value;
                if (it == RAccountInterestMethodsBeyondPeriod.AccountType)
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

    /// <summary>
    /// True when the INamedValue's Value, cast to decimal, equals 1 or 2: a Value of 2 gives true,
    /// and a Value of 3 gives false.
    /// </summary>
    [ValueConversion(typeof(INamedValue), typeof(Boolean))]
    internal class RIsTariffAccrualPeriodEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;

            if (value != null)
            {
                INamedValue it = value as INamedValue;
                // The && short-circuits, so Value is read only after the 'as' cast has produced a
                // non-null item.
                if (it != null && (((decimal)it.Value) == 1 || ((decimal)it.Value) == 2))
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

    /// <summary>
    /// True only for Period; null and every other member give false.
    /// </summary>
    [ValueConversion(typeof(RPeriodOfRepaymentTariffTypes), typeof(Boolean))]
    internal class RIsPeriodOfRepaymentTariffEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;

            if (value != null)
            {
                RPeriodOfRepaymentTariffTypes it = (RPeriodOfRepaymentTariffTypes)value;
                if (it == RPeriodOfRepaymentTariffTypes.Period)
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
