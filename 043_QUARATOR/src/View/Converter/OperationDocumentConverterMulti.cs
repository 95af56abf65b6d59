/*
 * Converts multi-binding values for operation document rows, switched by the upper-cased converter
 * parameter. "TEXT_COLOR" picks a foreground brush from an integer state in the first value and a
 * sub-row flag in the second. "STATE_NAME" maps the state to a Russian label. "PARAMETERS" treats
 * the first value as a document ID and loads that document's parameter collection. A null values
 * array or an unknown parameter returns null, and ConvertBack returns null, so these bindings flow
 * one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using QUARATOR.BankOperation;
using QUARATOR.Collection;

namespace QUARATOR.View.Converter
{
    public class OperationDocumentConverterMulti : IMultiValueConverter
    {
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;
            String type = parameter as String;
            object v = null;
            if (String.IsNullOrEmpty(type))
            {
                type = string.Empty;
            }
            else
            {
                type = type.ToUpper();
            }

            // With a null values array the type is cleared, so no branch below indexes into it.
            if (value == null)
            {
                type = string.Empty;
            }



            if (type == "TEXT_COLOR")
            {
                System.Windows.Media.Brush color = null;
                int state = 0;
                bool isSub = false;
                // State and flag default to 0 and false. Missing slots, nulls, DBNull and values
                // that fail conversion all keep those defaults, which select the system text
                // brushes in the default case.
                if (value.Length > 0)
                {
                    v = value[0];
                    if (v != null && v != DBNull.Value)
                    {
                        try
                        {
                            state = System.Convert.ToInt32(v);
                        }
                        catch
                        {
                            state = 0;
                        }
                    }
                    if (value.Length > 1)
                    {
                        v = value[1];
                        if (v != null && v != DBNull.Value)
                        {
                            try
                            {
                                // Convert.ToBoolean accepts bools, numbers (nonzero is true) and
                                // the strings "True" and "False". Anything else throws and is
                                // caught here as false.
                                isSub = System.Convert.ToBoolean(v);
                            }
                            catch
                            {
                                isSub = false;
                            }
                        }
                        
                    }
                }
                
                // Raw integer codes; 2, 1, -1 and 5 (interrupted) use the same brushes as the phase
                // states, and 3 (processed) is green for a parent and magenta for a sub-row.
                switch (state)
                {
                    
                    // For example, values {2, true} take this case and return Cyan, while {2,
                    // false} return Red.
                    case 2:
                        color = (isSub) ? Brushes.Cyan : Brushes.Red;
                        break;
                    case 3:
                        color = (isSub) ? Brushes.Magenta : Brushes.Green;
                        break;
                    case 1:
                        color = (isSub) ? Brushes.Yellow : Brushes.Blue;
                        break;
                    case -1:
                        color = (isSub) ? Brushes.Green : Brushes.Magenta;
                        break;
                    case 5:
                        color = (isSub) ? Brushes.Yellow : Brushes.Peru;
                        break;
                    default:
                        // Unknown states, 0 included, use the theme's window text brush for a
                        // parent row and the highlight text brush for a sub-row, so the text
                        // follows the system color scheme.
                        color = (isSub) ? SystemColors.HighlightTextBrush : SystemColors.WindowTextBrush;
                        break;
                }
                result = color;
            }
            else
                 if (type == "STATE_NAME")
                     {
                         // v starts null, so an empty values array skips the lookup and returns
                         // null.
                         if (value.Length > 0)
                             {
                                 v = value[0];
                             }
                         // Unlike TEXT_COLOR, this branch leaves the result null for states
                         // outside 0, 2, 5, 1, -1 and 3. A conversion failure shows the exception
                         // message as the label.
                         if (v != null && v != DBNull.Value)
                             {
                                 try
                                    {
                                        int state = System.Convert.ToInt32(v);
                                        switch (state)
                                            {
                                                case 0:
                                                    result = "Готов";
                                                    break;
                                                case 2:
                                                    result = "Ошибка";
                                                    break;
                                                case 5:
                                                    result = "Прерван";
                                                    break;
                                                case 1:
                                                    result = "Работает";
                                                    break;
                                                case -1:
                                                    result = "Откат";
                                                    break;
                                                case 3:
                                                    result = "Обработан";
                                                    break;
                                            }
                                    }
                                catch (Exception ex)
                                    {
                                        result = ex.Message;
                                    }
                            }
                     }
                else
                     if (String.Compare(type, "PARAMETERS", true) == 0)
                         {
                             if (value.Length > 0)
                                {
                                v = value[0];
                                }
                             // Unlike the other branches, this one also skips
                             // DependencyProperty.UnsetValue, which a multi-binding passes while a
                             // source is unresolved.
                             if (v != null && v != DBNull.Value && v != DependencyProperty.UnsetValue)
                             {
                                 Decimal docID = System.Convert.ToDecimal(v);
                                 // Each conversion creates and loads a fresh collection, so every
                                 // re-evaluation of the binding repeats the load.
                                 RDocumentParametersCollection parameters = new RDocumentParametersCollection();
                                 parameters.DocumentID = docID;
                                 parameters.Load();
                                 // An empty collection is reported as null, so the bound target
                                 // sees no parameters rather than an empty list.
                                 if (parameters.Count > 0)
                                 {
                                     result = parameters;
                                 }
                             }

                         }

                    return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {

            return null;
        }

    }
}
