/*
 * Supplies one-way WPF converters that turn a TreeMenuItem into a Visibility by comparing its Name
 * with fixed menu names, so markup can show an element only for particular menu entries. Each
 * converter starts from Collapsed and returns Collapsed for null. Any other value is cast directly
 * to TreeMenuItem, so a value of another type throws InvalidCastException. Names are compared with
 * string equality, which is ordinal and case-sensitive. No name appears in more than one
 * converter, so any given item is Visible under at most one of them.
 */
using System;
using System.Windows;
using System.Windows.Data;
using QUARATOR.BankProduct.DALDAVEL.ViewModels;

namespace QUARATOR.BankProduct.DALDAVEL.Views
{
    /// <summary>
    /// Элементы выбранной папки из режима масштабирования
    /// </summary>
    [ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
    class RAccountAllMenuItem_Visibility : IValueConverter
    {
        
        #region IValueConverter Members

        /// <summary>
        /// Visible for any of seven names, the widest set in this file. For example, an item named
        /// "Тарифы" gives Visible, while one named "Кредит" gives Collapsed here.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Collapsed rather than Hidden, so an unmatched element also takes no layout space.
            Visibility result = Visibility.Collapsed;
            // Null counts as no match, so an unbound or cleared value hides the element rather
            // than failing.
            if (value != null)
            {
                TreeMenuItem item = (TreeMenuItem)value;
                // Only exact matches count. "Расчёты" is written with ё, so a name spelled
                // "Расчеты" does not match. Neither does a name with extra spaces or different
                // letter case.
                if (item.Name == "Счета" || item.Name == "Классификация ЦБ"
                    || item.Name == "Основная СН" || item.Name == "Пониженная СН" 
                    || item.Name == "Расчёты" || item.Name == "Тарифы" || item.Name == "Метрика" )
                {
                    // One match is enough, and the order of the checks does not change the result.
                    result = Visibility.Visible;
                }
            }
            return result;
        }

        /// <summary>
        /// Only usable in one-way bindings; a binding that writes back calls this and gets the
        /// exception, as in every converter in this file.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }

    /// <summary>
    /// Элементы выбранной папки из режима масштабирования
    /// </summary>
    [ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
    class RCreditDebtScheduleMenuItem_Visibility : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Visible only for the item named "График ссуды". Every other name, including the
        /// neighbouring schedule entry "График %%", gives Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            if (value != null)
            {
                TreeMenuItem item = (TreeMenuItem)value;
                if (item.Name == "График ссуды")
                {
                    result = Visibility.Visible;
                }
            }
            return result;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }

    /// <summary>
    /// Элементы выбранной папки из режима масштабирования
    /// </summary>
    [ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
    class RCreditInterestScheduleMenuItem_Visibility : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// "График %%" is compared literally, with both percent signs included; nothing here treats
        /// % as a format character. An item named "График %" with one sign gives Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            if (value != null)
            {
                TreeMenuItem item = (TreeMenuItem)value;
                if (item.Name == "График %%")
                {
                    result = Visibility.Visible;
                }
            }
            return result;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }

    /// <summary>
    /// Элементы выбранной папки из режима масштабирования
    /// </summary>
    [ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
    class RCreditRepaymentsMenuItem_Visibility : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Visible only for "Погашения". A name that differs only in letter case, or that has
        /// surrounding spaces, gives Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            if (value != null)
            {
                TreeMenuItem item = (TreeMenuItem)value;
                if (item.Name == "Погашения")
                {
                    result = Visibility.Visible;
                }
            }
            return result;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }

    /// <summary>
    /// Элементы выбранной папки из режима масштабирования
    /// </summary>
    [ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
    class ROtherMenuItem_Visibility : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Visible only for "Прочие". An item named "Прочие " with a trailing space stays
        /// Collapsed, because no trimming is done before the comparison.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            if (value != null)
            {
                TreeMenuItem item = (TreeMenuItem)value;
                if (item.Name == "Прочие")
                {
                    result = Visibility.Visible;
                }
            }
            return result;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }

    /// <summary>
    /// Элементы выбранной папки из режима масштабирования
    /// </summary>
    [ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
    class RAddInfoMenuItem_Visibility : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// The match includes both the period and the space in "Доп. информация". An item named
        /// "Доп.информация", without the space, gives Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            if (value != null)
            {
                TreeMenuItem item = (TreeMenuItem)value;
                if (item.Name == "Доп. информация")
                {
                    result = Visibility.Visible;
                }
            }
            return result;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }

    /// <summary>
    /// Элементы выбранной папки из режима масштабирования
    /// </summary>
    [ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
    class RSubProductsMenuItem_Visibility : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Visible only for "Подчиненные", written with е. A spelling with ё in place of that
        /// letter does not match under ordinal comparison and gives Collapsed.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            if (value != null)
            {
                TreeMenuItem item = (TreeMenuItem)value;
                if (item.Name == "Подчиненные")
                {
                    result = Visibility.Visible;
                }
            }
            return result;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }

    /// <summary>
    /// Элементы выбранной папки из режима масштабирования
    /// </summary>
    [ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
    class RReportsMenuItem_Visibility : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Visible only for "Отчеты", written with е. The first converter's "Расчёты" uses ё
        /// instead, so each name must arrive spelled exactly as written here.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            if (value != null)
            {
                TreeMenuItem item = (TreeMenuItem)value;
                if (item.Name == "Отчеты")
                {
                    result = Visibility.Visible;
                }
            }
            return result;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }

    /// <summary>
    /// Элементы выбранной папки из режима масштабирования
    /// </summary>
    [ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
    class RDepositMenuItem_Visibility : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Visible only for "Депозит". A null value gives Collapsed, as in the other converters,
        /// rather than an error.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            if (value != null)
            {
                TreeMenuItem item = (TreeMenuItem)value;
                if (item.Name == "Депозит")
                {
                    result = Visibility.Visible;
                }
            }
            return result;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }

    /// <summary>
    /// Элементы выбранной папки из режима масштабирования
    /// </summary>
    [ValueConversion(typeof(TreeMenuItem), typeof(Visibility))]
    class RCreditMenuItem_Visibility : IValueConverter
    {

        #region IValueConverter Members

        /// <summary>
        /// Visible only for "Кредит". No other converter here lists that name, so an item named
        /// "Кредит" is Collapsed under all of them.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility result = Visibility.Collapsed;
            if (value != null)
            {
                TreeMenuItem item = (TreeMenuItem)value;
                if (item.Name == "Кредит")
                {
                    result = Visibility.Visible;
                }
            }
            return result;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

    }


}
