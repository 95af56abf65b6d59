/*
 * WPF binding converters for card range screens. Two multi-value converters turn a kind-of-card
 * value, and in one case a batch flag, into an IsEnabled result. A third maps an
 * EmbossingNameAlgorithms value to its display string, and a fourth tests one flag bit of
 * RCardRangeKindOFCards. All of them work one way: ConvertBack either throws
 * NotImplementedException or returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using QUARATOR.Core;
using QUARATOR.Card.Model.Implementation;

namespace QUARATOR.CardFile.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Конвертер для привязки Is Enabled контролов называемых к IssueCardRange - 
    /// </summary>
    public class KindOfCardEnableToBoolConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The result defaults to enabled. It is false only when the first value is a
            // CheckedNamedValue whose Value has the string form "4". An empty array, a null or
            // other-typed first value, or any other Value gives true.
            bool retValue = true;
            CheckedNamedValue kidOfCard = null;
            if (values.Length > 0)
                kidOfCard = values[0] as CheckedNamedValue;

            if (kidOfCard != null && (kidOfCard.Value.ToString().Equals("4")))
                retValue = false;
            return retValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Конвертер для привязки Is Enabled контролов называемых к IssueCardRange - 
    /// </summary>
    public class WorkConditionsEnableToBoolConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool retValue = true;
            CheckedNamedValue kidOfCard = null;
            // is_batch stays null when the second value is missing or is not a bool.
            bool? is_batch = null;

            if (values.Length > 0)
                kidOfCard = values[0] as CheckedNamedValue;
            if (values.Length > 1)
                is_batch = values[1] as bool?;

            // The result is disabled only for Value "2" together with a batch flag that is
            // explicitly false. Example: ("2", false) gives false, while ("2", true), ("2", null)
            // and ("3", false) give true.
            if (kidOfCard != null && (kidOfCard.Value.ToString().Equals("2")) && is_batch.HasValue && !is_batch.Value)
                retValue = false;
            return retValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Конвертер для привязки Content TextBlock к полю EmbossingNameAlgorithms 
    /// </summary>
    [ValueConversion(typeof(EmbossingNameAlgorithms), typeof(string))]
    public class EmbossingNameAlgorithmsConverter : IValueConverter
    {
        /// <summary>
        /// Конвертация
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String retVal = String.Empty;

            if (value != null)
            {
                EmbossingNameAlgorithms enumValue = (EmbossingNameAlgorithms)value;
                // The display string comes from EnumUtility's dictionary for the enum. A null
                // value gives an empty string. A value with no entry gives null, the Value of the
                // default KeyValuePair. A value of another type fails the cast on the line above.
                IDictionary<EmbossingNameAlgorithms, String> rmc = EnumUtility.GetDictionary<EmbossingNameAlgorithms>(false);
                retVal = rmc.Where((k) => k.Key == enumValue).FirstOrDefault().Value;
            }

            return retVal;
        }
        /// <summary>
        /// Обратная конвертация, заглушка
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Конвертер для привязки Is Virtual CardRange - IsVirtualCardRange
    /// </summary>
    [ValueConversion(typeof(RCardRangeKindOFCards), typeof(bool))]
    public class IsVirtualCardRangeConverter : IValueConverter
    {
        /// <summary>
        /// Конвертация
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool retVal = false;

            if (value != null)
            {
                RCardRangeKindOFCards enumValue = (RCardRangeKindOFCards)value;
                // Tests the bit with value 8: enum value 8 or 9 gives true, 4 gives false, and a
                // null value gives false.
                retVal = (((int)enumValue) & 8) == 8;
            }

            return retVal;
        }
        /// <summary>
        /// Обратная конвертация, заглушка
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
