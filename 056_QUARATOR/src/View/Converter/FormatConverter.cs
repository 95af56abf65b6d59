/*
 * Builds a display string from a multi-binding. The first bound value is either a ready format
 * string or a zero-padding width, and every later bound value becomes a format argument.
 * Formatting errors do not escape; they turn into a '?'-prefixed copy of the format.
 */
using System;
using System.Windows.Data;

namespace QUARATOR.View.Converter
{
/// <summary>
/// Конвертер формата
/// </summary>
    public class FormatConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        /// <summary>
        /// Конвертирует
        /// </summary>
        /// <param name="values"> values из коллекции IMultiBinding.Bindings задаётся длина строки результата и формат. В параметры задаётся значение (values[1..n])</param>
        /// <param name="targetType">Не используется</param>
        /// <param name="parameter">Не используется</param>
        /// <param name="culture">Не используется</param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string lRetVal = "";
            if (values == null)
            {
                return lRetVal;
            }
            int lCount = values.Length - 1;
            if (lCount < 0)
            {
                return lRetVal;
            }
            // values[1..n] are shifted down so that values[1] becomes argument {0}.
            object[] lParams = new object[lCount];
            for (int i = 0; i < lCount; i++)
            {
                lParams[i] = values[i+1];
            }
            string lStr = "";
            if (values[0] is string)
            {
                lStr = (string)values[0];
            }
            else
            {
                int lPad = 0;
                // A boxed decimal matches here and is truncated to int, so 3.9 gives width 3; a
                // null decimal leaves the width at 0.
                if (values[0] is Decimal?)
                {
                    Decimal? lInt=(Decimal?)values[0];
                    
                    if (lInt.HasValue)
                    {
                        lPad = (int)lInt.Value;
                    }

                }
                else
                {
                    try
                    {
                        // Only a boxed int unboxes here; a long, a double or null throws, and the
                        // width falls back to 0.
                        lPad = (int)values[0];
                    }
                    catch (Exception)
                    {
                        lPad = 0;
                    }
                }
                if (lPad > 0)
                {
                    // lStr is still empty here, so PadLeft yields lPad zeros. For example, width 3
                    // gives "{0:000}", and argument 7 then prints "007".
                    lStr = "{0:" + lStr.PadLeft(lPad, '0') + "}";
                }
                else
                {
                    lStr = "{0}";
                }
            }

            try
            {

                lRetVal = string.Format(lStr, lParams);
            }
            catch (Exception)
            {
                // For example, a lone width with no arguments formats "{0}" against an empty
                // array, throws, and returns "?{0}".
                lRetVal = "?" + lStr;
            }
            return lRetVal;
        }

        public object[] ConvertBack(object value, Type[] targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

}
