/*
 * Converters for the credit general settings view that map the credit method, the restriction type
 * or a category code to a Boolean or to a label string. Most of them read an RMethodOfCreditTypes
 * value and treat CreditLine specially: it disables the sum restriction, enables issuance by
 * parts, and switches both labels to their CreditLine wording. The two restriction converters
 * overlap, so DebtAndIssuingLimit enables both restriction fields. Null input returns each
 * converter's default, which is false for some, true for others and a fixed label for the string
 * converters. ConvertBack always throws NotImplementedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.BankProduct.Product;
using QUARATOR.Core;
using System.Windows;
using QUARATOR.BankProduct.DALDAVEL.ViewModels;

namespace QUARATOR.BankProduct.Views
{
    /// <summary>
    /// True for any credit method except CreditLine, so Overdraft and Classional both give true;
    /// null gives false.
    /// </summary>
    [ValueConversion(typeof(RMethodOfCreditTypes), typeof(Boolean))]
    internal class RIsGoodMethodForCreditSumRestrictionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;

            if (value != null)
            {
                RMethodOfCreditTypes it = (RMethodOfCreditTypes)value;

                if (it != RMethodOfCreditTypes.CreditLine)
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
    /// Picks the label for the loan period field: one label for Overdraft, another for CreditLine,
    /// and the default label for null, Classional and any other member.
    /// </summary>
    [ValueConversion(typeof(RMethodOfCreditTypes), typeof(String))]
    internal class RLoanPeriodNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Default label, kept for null input and for every method not tested below.
            String retValue = "Срок выдачи кредита:";

            if (value != null)
            {
                RMethodOfCreditTypes it = (RMethodOfCreditTypes)value;

                if (it == RMethodOfCreditTypes.Overdraft)
                {
                    retValue = "Срок действия овердрафта:";
                }
                else if (it == RMethodOfCreditTypes.CreditLine)
                {
                    retValue = "Срок выдачи первого транша:";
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
    /// For non-null input this is the exact complement of the sum restriction converter above, true
    /// only for CreditLine; null gives false in both.
    /// </summary>
    [ValueConversion(typeof(RMethodOfCreditTypes), typeof(Boolean))]
    internal class RIsGoodMethodForLoanIssuanceByPartsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;

            if (value != null)
            {
                RMethodOfCreditTypes it = (RMethodOfCreditTypes)value;

                if (it == RMethodOfCreditTypes.CreditLine)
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
    /// True for DebtAndIssuingLimit or IssuingCreditLimit. DebtAndIssuingLimit also enables the debt limit
    /// converter below, so that choice turns on both fields at once.
    /// </summary>
    [ValueConversion(typeof(RCreditRestrictionsTypes), typeof(Boolean))]
    internal class RIsGoodCreditSumRestrictionTypeForSumRestrictionConverter : IValueConverter
    {
        /// <summary>
        /// Null and any member other than the two listed give false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;

            if (value != null)
            {
                RCreditRestrictionsTypes it = (RCreditRestrictionsTypes)value;

                if (it == RCreditRestrictionsTypes.DebtAndIssuingLimit ||
                    it == RCreditRestrictionsTypes.IssuingCreditLimit)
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
    /// True for DebtAndIssuingLimit or DebtLimit. IssuingCreditLimit enables only the sum
    /// restriction, and DebtLimit enables only the debt limit.
    /// </summary>
    [ValueConversion(typeof(RCreditRestrictionsTypes), typeof(Boolean))]
    internal class RIsGoodCreditSumRestrictionTypeForDebtLimitConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;

            if (value != null)
            {
                RCreditRestrictionsTypes it = (RCreditRestrictionsTypes)value;

                if (it == RCreditRestrictionsTypes.DebtAndIssuingLimit || it == RCreditRestrictionsTypes.DebtLimit)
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
    /// True only for Overdraft; null and every other method give false.
    /// </summary>
    [ValueConversion(typeof(RMethodOfCreditTypes), typeof(Boolean))]
    internal class RIsOverdraftCreditTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = false;

            if (value != null)
            {
                RMethodOfCreditTypes it = (RMethodOfCreditTypes)value;

                if (it == RMethodOfCreditTypes.Overdraft)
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
    /// Starts from true, so null and every method except CreditLine and Classional give true:
    /// Overdraft gives true, while Classional gives false.
    /// </summary>
    [ValueConversion(typeof(RMethodOfCreditTypes), typeof(Boolean))]
    internal class RIsNotCreditLineCreditTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = true;

            if (value != null)
            {
                RMethodOfCreditTypes it = (RMethodOfCreditTypes)value;

                if (it == RMethodOfCreditTypes.CreditLine ||
                    it == RMethodOfCreditTypes.Classional)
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
    /// Starts from true and gives false only when the bound INamedValue has a non-null Value equal
    /// to 15 as a decimal. Null input, an object that is not an INamedValue, and a null Value all
    /// keep true.
    /// </summary>
    [ValueConversion(typeof(INamedValue), typeof(Boolean))]
    internal class RIsGoodCategoryToEditMethodOfCreditConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Boolean retValue = true;

            if (value != null)
            {
                INamedValue it = value as INamedValue;
                // The null check on Value comes before the cast, so a null Value leaves the result
                // true instead of throwing when it is unboxed to decimal.
                if (it != null && it.Value != null && ((decimal)it.Value) == 15)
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
    /// Picks the label for the count field: the tranche label only for CreditLine, and the periods
    /// label for null and every other method, which matches how RLoanPeriodNameConverter singles
    /// out CreditLine.
    /// </summary>
    [ValueConversion(typeof(RMethodOfCreditTypes), typeof(String))]
    internal class RNumberOfRepaymOrTrancheNameConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String retValue = "Максимальное количество периодов:";

            if (value != null)
            {
                RMethodOfCreditTypes it = (RMethodOfCreditTypes)value;

                if (it == RMethodOfCreditTypes.CreditLine)
                {
                    retValue = "Максимальное количество траншей:";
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
