/*
 * A WPF multi-value converter that turns a conflict flag set and a type ID into a readable list of
 * what clashes. values[0] must be an RConflictType; values[1] is the type ID, which counts as 0
 * when null or DependencyProperty.UnsetValue. Each set flag adds one phrase, joined by " ; ", and
 * any exception returns the text built so far. Only one-way binding is supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using QUARATOR.Business.Core;
using QUARATOR.Core;

namespace QUARATOR.SpecialControls.Overloader
{
    public class ConflictTypeConverter : IMultiValueConverter
    {
        private const long ShortNameTypeID = 616;

        #region Члены IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string result = string.Empty;
            try
            {
                // Example: with the ID and Name bits set and type ID 616 the result is "Такое же
                // Краткое имя. ; Такое же Имя."; for another type the first phrase names the
                // identifier instead.
                var conflictType = (RConflictType)values[0];
                var typeID = values[1];
                long tID = 0;
                if ((typeID != null) && (typeID != DependencyProperty.UnsetValue))
                {
                    tID = System.Convert.ToInt64(typeID);
                }
                if (conflictType.BitGet(RConflictType.ID))
                {
                    if (tID == ShortNameTypeID)
                        result = "Такое же Краткое имя.";
                    else
                        result = "Такой же Идентификатор.";
                }

                if (conflictType.BitGet(RConflictType.Name))
                {
                    if (result != string.Empty)
                        result += " ; ";
                    result += "Такое же Имя.";
                }
                if (conflictType.BitGet(RConflictType.SystemName))
                {
                    if (result != string.Empty)
                        result += " ; ";
                    result += "Такое же Системное имя.";
                }

            }
            catch
            {
            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
