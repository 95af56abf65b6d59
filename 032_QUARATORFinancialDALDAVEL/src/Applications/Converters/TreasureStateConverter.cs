/*
 * Value converters that turn treasure and storing-place objects into display text for WPF
 * bindings, plus a formatter for card numbers. TreasureStateConverter joins a typical treasure, a
 * state and a list of totals into a label showing the remaining balance.
 * RStoringPlacesMemberConverter labels the items that RStoringPlacesConverter returns, choosing
 * the text by exact runtime type. MPANConverter groups card digits by a fixed mask and can first
 * pass the number through the card manager. Every ConvertBack here throws except MPANConverter's,
 * which returns the value unchanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows.Data;

using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Financial;
using QUARATOR.Financial.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Financial.DALDAVEL.Applications.Converters
{
    /// <summary>
    /// Конвертер для представления RRegistersTreasureState 
    /// </summary>
    internal class TreasureStateConverter1 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            RRegistersTreasureState r = value as RRegistersTreasureState;
            // Produces text such as "Name <State>"; any other input type gives null.
            if (r != null) return r.TypicalTreasure.Name + " <" + r.TypicalState.Name + ">";
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal class TreasureStateConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            RTypicalTreasure rt = values[0] as RTypicalTreasure;
            RTreasureCategoryTypicalState rs = values[1] as RTreasureCategoryTypicalState;
            // All three values are needed; if any one is missing or of the wrong type, the label
            // is null.
            List<TreasuresTotal> lts = values[2] as List<TreasuresTotal>;
            if ((rt != null) && (rs != null) && (lts != null))
            {
                decimal quantity;
                // TreasuresTotal is a value type, so FirstOrDefault yields an empty total when none matches
                // the pair.
                TreasuresTotal tt = lts.FirstOrDefault(i => i.TypicalTreasure == rt && i.TypicalState == rs);
                // Treasure category ID 1 with a state other than 4 shows the amount; every other
                // pair shows the unit count, and a missing total counts as 0.
                if ((rt.Category.ID == 1) && (rs.StateID != 4))
                    quantity = tt.TotalAmount ?? 0;
                else quantity = tt.TotalUnitCount ?? 0;
                // Example: a matching total of 150 yields "Name <State> (остаток: 150)".
                return rt.Name + " <" + rs.Name + "> (остаток: " + quantity + ")";
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Not implemented");
        }
    }

    /// <summary>
    /// Конвертер для отображения места хранения в зависимости от его реального типа
    /// </summary>
    internal class RStoringPlacesMemberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // The types are compared exactly, so a subclass not listed here falls through to
                // null; the placeholder classes get their own branches that show only the name,
                // not the -1 ID.
                if (value.GetType() == typeof(RWorkstation))
                {
                    RWorkstation ws = value as RWorkstation;
                    return ws.StringID + " / " + ws.WorkPlaceName;
                }
                else if (value.GetType() == typeof(RWorkstationNotSet))
                {
                    RWorkstation ws = value as RWorkstation;
                    return ws.WorkPlaceName;
                }
                else if (value.GetType() == typeof(RUser))
                {
                    RUser user = value as RUser;
                    return user.StringID + " / " + user.Name;
                }
                else if (value.GetType() == typeof(RUserNotSet))
                {
                    RUser user = value as RUser;
                    return user.Name;
                }
                else if (value.GetType() == typeof(RShortDepartment))
                {
                    RShortDepartment rd = value as RShortDepartment;
                    // Departments show their numeric ID where users and workstations show
                    // StringID.
                    return rd.ID + " / " + rd.Name;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    [ValueConversion(typeof(string), typeof(string))]
    internal class MPANConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The direct cast throws for a non-string value; null passes and yields an empty
            // string.
            string origText = (string)value;
            bool viewFullNumber = false;

            if (!string.IsNullOrEmpty(origText))
            {
                string mask = "XXXX XXXX XXXX XXXX XXX";

                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                char maskChar, valueChar;
                int maskIndex = 0;

                bool isBool;
                // The parameter's text must parse as a bool, such as "True"; anything else keeps
                // viewFullNumber false.
                if (parameter != null && bool.TryParse(parameter.ToString(), out isBool))
                    viewFullNumber = isBool;
                if (viewFullNumber)//если нужно показать всю карту то
                {
                    QUARATOR.Business.Card.ICardManager cm = QUARATOR.Common.REnvironment.Current.SystemPreferences.CardManager;
                    // The card manager's VisibleCardNumber is applied only when full-number view
                    // was requested, full-number access is off and the text has no '*' yet.
                    if (!cm.IsVisibleFullCardNumberAccess && origText.IndexOf('*') == -1)//если проверку нужно выполнять
                    {
                        origText = cm.VisibleCardNumber(origText); // почистили данные
                    }
                }

                // Example with the 23-character mask: "1234567890123456" copies four digits, then
                // the space at mask index 4 is added before '5', giving "1234 5678 9012 3456".
                for (int i = 0; i < origText.Length; i++)
                {
                    if (i == mask.Length) break;

                    valueChar = origText[i];

                    maskChar = mask[maskIndex];

                    if (maskChar != 'X')
                    {
                        sb.Append(maskChar);
                        maskIndex++;
                    }
                    sb.Append(valueChar);
                    maskIndex++;
                    // The loop stops once the mask is used up, so at most 19 source characters
                    // appear and any extra input is dropped.
                    if (maskIndex >= mask.Length) break;
                }

                return sb.ToString();
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the displayed text as it is, group spaces included.
            return value;
        }

        #endregion
    }
}
