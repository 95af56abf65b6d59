/*
 * Formats a text value for display from a multi-binding. The first value is the text. An optional
 * second value is an RMask whose default text replaces the text when the mask is valid. An
 * optional third value, or else the converter parameter, gives a placement pattern whose '_' slots
 * take the text's characters from the left or, with a "^right" suffix, from the right.
 */
using System;
using System.Windows.Data;
using System.Text;
using QUARATOR.Common;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.View.Converter
{
/// <summary>
/// Конвертерирует значение по маске
/// </summary>
    public class RStringMaskConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        /// <summary>
        /// Конвертирует
        /// </summary>
        /// <param name="values">значение,маска,параметры</param>
        /// <param name="targetType">Не используется</param>
        /// <param name="parameter">Шаблон, если не задан в параметрах</param>
        /// <param name="culture">Не используется</param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string lStrVal = string.Empty;
            if (values != null && values.Length > 0)
            {
                // A null or non-string first value becomes an empty string, which later makes the
                // pattern loop stop at once.
                lStrVal = values[0] as string;
                if (String.IsNullOrEmpty(lStrVal))
                {
                    lStrVal = string.Empty;
                }
                if (values.Length > 1)
                {
                    string lMask;
                    lMask = values[1] as string;
                    if (String.IsNullOrEmpty(lMask) == false)
                    {
                        RMask lRMask = new RMask(lMask);
                        if (lRMask.MaskIsCorrect)
                        {
                            lStrVal = lRMask.GetDefaultText(lStrVal);
                        }
                    }
                }
                string lPattern = string.Empty;
                string lPadleft = string.Empty;
                string lStrPattern = string.Empty;
                if (values.Length > 2)
                {
                    // A third binding value overrides the converter parameter; the parameter is
                    // used only when this value is null or empty.
                    lStrPattern = values[2] as string;
                }
                if (String.IsNullOrEmpty(lStrPattern) && parameter != null)
                {
                    lStrPattern = parameter as string;
                }
                if (String.IsNullOrEmpty(lStrPattern) == false)
                {
                    // The pattern reads "pattern^alignment": text before the first '^' is the
                    // pattern and the text after it selects alignment. Parts after a second '^'
                    // are ignored.
                    string[] lArgs = lStrPattern.Split(new char[] { '^' });
                    lPattern = lArgs[0];
                    if (lArgs.Length > 1)
                    {
                        lPadleft = lArgs[1];
                    }
                    else
                    {
                        lPadleft = string.Empty;
                    }
                }
                if (String.IsNullOrEmpty(lPattern) == false)
                {

                    bool lPatternIsLeft = true;

                    // Only "right", in any letter case, switches alignment; anything else keeps
                    // left alignment.
                    if (String.IsNullOrEmpty(lPadleft) == false && lPadleft.ToLower().Equals("right"))
                    {
                        lPatternIsLeft = false;
                    }

                    StringBuilder lSB = new StringBuilder();
                    // Each '_' in the pattern takes one value character and other characters are
                    // copied as they are; the output stops once the value is used up.
                    int lValUsed = 0;
                    for (int i = 0; i < lPattern.Length; i++)
                    {
                        // Value characters beyond the number of '_' slots are never reached and
                        // are dropped; for example, "12345" in "__-__" gives "12-34".
                        if (lValUsed == lStrVal.Length)
                        {
                            break;
                        }
                        int lIndex, lIndValue;
                        if (lPatternIsLeft)
                        {
                            lIndex = i;
                            lIndValue = lValUsed;
                        }
                        else
                        {
                            // Right alignment walks pattern and value from their ends and inserts
                            // each character at the front. For example, pattern "__-__" with "123"
                            // gives "1-23", where left alignment gives "12-3".
                            lIndex = lPattern.Length - 1 - i;
                            lIndValue = lStrVal.Length - 1 - lValUsed;
                        }
                        char lPatternChar = lPattern[lIndex];
                        if (lPatternChar == '_')
                        {
                            lValUsed++;
                        }
                        // Left alignment walks both from their starts, e.g. pattern "__-__" with
                        // "1234" gives "12-34".
                        char lOutChar = lPatternChar == '_' ? lStrVal[lIndValue] : lPattern[lIndex];
                        if (lPatternIsLeft)
                        {
                            lSB.Append(lOutChar);
                        }
                        else
                        {
                            lSB.Insert(0, lOutChar);
                        }
                    }
                    lStrVal = lSB.ToString();
                }
            }
            // With no values the result is an empty string; with no pattern it is the value text
            // after any mask.
            return lStrVal;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
