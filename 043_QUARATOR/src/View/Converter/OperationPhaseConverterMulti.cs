/*
 * Picks a foreground brush for phase monitor rows from a multi-binding. The first value is a
 * MonitorPhaseState as an integer, and the second is a sub-row flag. Only the "TEXT_COLOR"
 * parameter, matched without regard to case, produces a brush; any other parameter or a null
 * values array returns null. Each listed state has one brush for a parent row and another for a
 * sub-row, and ConvertBack returns null.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using QUARATOR.ViewModel.BankOperation;

namespace QUARATOR.View.Converter
{
    public class OperationPhaseConverterMulti : IMultiValueConverter
    {
        public object Convert(object[] value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object result = null;
            String type = parameter as String;
            if (String.IsNullOrEmpty(type))
            {
                type = string.Empty;
            }
            // Clearing the type for a null array keeps the TEXT_COLOR branch, which reads
            // value.Length, from running.
            if (value == null)
            {
                type = string.Empty;
            }
            object v;
            if (String.Compare(type, "TEXT_COLOR", true) == 0)
            {
                System.Windows.Media.Brush color = null;
                // ReadyForExecute is the fallback state. Missing, null, DBNull, unset or
                // unconvertible first values all keep it, and since it has no case of its own
                // below, such rows land in the default case and use the system text brushes.
                MonitorPhaseState state = MonitorPhaseState.ReadyForExecute;
                bool isSub = false;
                if (value.Length > 0)
                {
                    v = value[0];
                    if (v != null && v != DBNull.Value && v != DependencyProperty.UnsetValue)
                    {
                        try
                        {
                            // Integers that match no listed state are kept as they are and go to
                            // the default case.
                            state = (MonitorPhaseState)System.Convert.ToInt32(v);
                        }
                        catch
                        {
                            state = MonitorPhaseState.ReadyForExecute;
                        }
                    }
                    if (value.Length > 1)
                    {
                        v = value[1];
                        if (v != null && v != DBNull.Value && v != DependencyProperty.UnsetValue)
                        {
                            try
                            {
                                isSub = System.Convert.ToBoolean(v);
                            }
                            catch
                            {
                                isSub = false;
                            }
                        }

                    }
                }

                switch (state)
                {

                    case MonitorPhaseState.Error:
                        color = (isSub) ? Brushes.Cyan : Brushes.Red;
                        break;
                    case MonitorPhaseState.Finished:
                        color = (isSub) ? Brushes.SpringGreen : Brushes.Green;
                        break;
                    case MonitorPhaseState.Executes:
                        color = (isSub) ? Brushes.Yellow : Brushes.Blue;
                        break;
                    case MonitorPhaseState.InRollback:
                        color = (isSub) ? Brushes.Green : Brushes.Magenta;
                        break;
                    case MonitorPhaseState.Break:
                        color = (isSub) ? Brushes.Yellow : Brushes.Peru;
                        break;
                    case MonitorPhaseState.Deleted:
                        color = (isSub) ? Brushes.White : Brushes.Gray;
                        break;
                    // The default case uses the theme brushes: highlight text for sub-rows and
                    // window text for parent rows. For example, values {Finished, true} return
                    // SpringGreen and {Finished, false} return Green.
                    default:
                        color = (isSub) ? SystemColors.HighlightTextBrush : SystemColors.WindowTextBrush;
                        break;
                }
                result = color;

            }
            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {

            return null;
        }

    }
}
