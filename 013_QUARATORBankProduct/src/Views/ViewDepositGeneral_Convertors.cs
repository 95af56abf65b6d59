/*
 * Converts deposit settings from bindings into enabled flags and a caption. Four single-value
 * converters test a collection item's StringID or a withdrawal type against fixed codes, each with
 * its own result for null or for a value of another type. A multi-value converter chooses between
 * two captions by the sign of its first input. ConvertBack throws in every converter, so bindings
 * must be one-way.
 */
namespace QUARATOR.BankProduct.Views
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;
    using QUARATOR.BankProduct.Product;
    using QUARATOR.Collection;

    /// <summary>
    /// Доступность дней приходов.
    /// </summary>
    [ValueConversion(typeof(IStandardCollectionItem), typeof(bool))]
    internal class RIsInpaymentsAllowDaysConvertor : IValueConverter
    {
        /// <summary>
        /// Конвертор.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // False is the default: null, a value that is not an item, or any StringID other than
            // "2" or "3" leaves the control disabled. StringID is compared as a string, so " 2" or
            // "02" do not match.
            bool result = false;

            if (value != null)
            {
                IStandardCollectionItem sci = value as IStandardCollectionItem;
                if (sci != null)
                {
                    if (sci.StringID == "2" || sci.StringID == "3")
                        result = true;
                }
            }

            return result;
        }
        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Доступность приходов.
    /// </summary>
    [ValueConversion(typeof(IStandardCollectionItem), typeof(bool))]
    internal class RIsInpaymentsAvailableConvertor : IValueConverter
    {
        /// <summary>
        /// Конвертор.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The default is the opposite of the converter above: inputs stay enabled for null or
            // non-item values and for every code except "0".
            bool result = true;

            if (value != null)
            {
                IStandardCollectionItem sci = value as IStandardCollectionItem;
                if (sci != null)
                {
                    if (sci.StringID == "0")
                        result = false;
                }
            }

            return result;
        }
        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Доступность даты снятия.
    /// </summary>
    [ValueConversion(typeof(RWithdrawalTypes), typeof(bool))]
    internal class RIsWithdrawalAvailableConvertor : IValueConverter
    {
        /// <summary>
        /// Конвертор.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value keeps the control enabled.
            bool result = true;

            if (value != null)
            {
                // Direct unboxing: a non-null value that is not a boxed RWithdrawalTypes throws
                // instead of yielding true. Only Prohibited disables the control.
                RWithdrawalTypes wt = (RWithdrawalTypes)value;
                if (wt == RWithdrawalTypes.Prohibited)
                    result = false;
            }

            return result;
        }
        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Периодическая выплата процентов.
    /// </summary>
    [ValueConversion(typeof(IStandardCollectionItem), typeof(bool))]
    internal class RIsInterestPaymentPeriodicallyConvertor : IValueConverter
    {
        /// <summary>
        /// Конвертор.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only StringID "2" yields true; null, other types and all other codes give false.
            bool result = false;

            if (value != null)
            {
                IStandardCollectionItem sci = value as IStandardCollectionItem;
                if (sci != null)
                {
                    if (sci.StringID == "2")
                        result = true;
                }
            }

            return result;
        }
        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Конвертор для надписи "Продукт, на который производится перезаключение".
    /// </summary>
    [ValueConversion(typeof(object), typeof(string))]
    internal class RAgreeRenewalCaptionConverter : IMultiValueConverter
    {
        /// <summary>
        /// Конвертор.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // The default caption, split over two lines by Environment.NewLine, is kept when the
            // array is null or empty, or when its first element is not a positive decimal.
            string result = "Банковский продукт, на который производится" + Environment.NewLine + "перезаключение:";

            if (value != null)
            {
                for (int i = 0; i < value.Count(); i++)
                {
                    // Only the first element is examined; later elements never change the caption.
                    // Example: 3m switches to the 'после пролонгаций' wording, while 0m, a
                    // negative number, null or a boxed int keep the default, since 'as decimal?'
                    // yields null for a boxed int and a null compares as not greater than 0.
                    if (i == 0) // продлевающий вклад
                    {
                        if ((value[i] as decimal?) > 0 &&
                            (value[i] as decimal?).HasValue)
                        {
                            result = "Банковский продукт, на который производится" + Environment.NewLine + "перезаключение после " +
                                "пролонгаций:";
                        }
                    }
                }
            }

            return result;
        }
        object[] IMultiValueConverter.ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
