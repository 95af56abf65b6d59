/*
 * Turns a transition menu item into display text: its header and, when it has a transition, a
 * separator plus the transition's name, loading the transition first if its name is still null.
 * The reverse conversion always returns null, so only one-way binding is served.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using QUARATOR.PresentationCore.RViewModelResources;

namespace QUARATOR.TypeManager.Applications.ViewModels
{
    /// <summary>
    /// Представляет конвертер значения свойства объекта RActionedTransitionMenuItem в строку содержащую имя перехода объекта
    /// </summary>
    [ValueConversion(typeof(RActionedTransitionMenuItem), typeof(string))]
    public class NameTransitionNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A direct cast: a value of another type throws, while null gives an empty string.
            RActionedTransitionMenuItem tmi = (RActionedTransitionMenuItem)value;
            string retVal = string.Empty;
            if (tmi != null)
            {
                retVal += tmi.Header;
                if (tmi.Transition != null)
                {
                    retVal += " -- Переход: ";
                    // A null name triggers a load of the transition as a side effect of display.
                    if (tmi.Transition.Name == null)
                        tmi.Transition.Load();
                    retVal += tmi.Transition.Name;
                }
            }
            return retVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
