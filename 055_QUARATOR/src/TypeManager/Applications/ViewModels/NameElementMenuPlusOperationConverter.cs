/*
 * Converts a bound menu item into a label suffix made from its typical operation's ID and name,
 * for display in WPF bindings.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using QUARATOR.Core;
using QUARATOR.Core.RBasicElements;
using QUARATOR.Core.RBasicElements.RUtils;
using QUARATOR.PresentationCore;
using QUARATOR.PresentationCore.RViewModelResources;
using QUARATOR.Software.Core;
using QUARATOR.Software.CoreActivities;
using QUARATOR.TypeManager;
using QUARATOR.Core.RSendable;
using QUARATOR.Core.RCharts;
using QUARATOR.PresentationCore.RUIControl;
using QUARATOR.Terminal.DevTM.RTypicalOperation;
using QUARATOR.PresentationCore.RCharts;
using QUARATOR.UserInterfaceControl.ControlResource;
using QUARATOR.Core.RRequest;
using QUARATOR.Core.Core;
namespace QUARATOR.TypeManager.Applications.ViewModels
{
    [ValueConversion(typeof(RActionedMenuItem), typeof(string))]
    public class NameElementMenuPlusOperationConverter : IValueConverter
    {

        public Object Convert(Object value
            , Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty string is the result for null or non-RActionedMenuItem values, a missing
            // TypicalOperation, or any exception while building the text.
            String _result = String.Empty;
            RActionedMenuItem _menuType = value as RActionedMenuItem;
            if ((_menuType != null)
                && (_menuType.TypicalOperation != null))
            {
                try
                {
                    // For an operation with ID 12 and Name "Open", the result is ": 12, Open".
                    _result = ": " + _menuType.TypicalOperation.ID + ", " + _menuType.TypicalOperation.Name;
                }
                catch (Exception)
                {

                }
            }
            return _result;
        }

        public object ConvertBack(Object value
            , Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null for any input, so the label is never converted back into a menu item.
            return null;
        }
    }
}
