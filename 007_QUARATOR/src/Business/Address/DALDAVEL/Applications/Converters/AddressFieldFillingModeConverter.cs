/*
 * Converts both ways between an AddressFieldFillingMode and a boolean for one toggle per mode. The
 * converter parameter picks the mode: 1 is NotUse, 2 is UseAsIs and 3 is LoadFromPost, and any
 * other number falls back to NotUse in both directions.
 */
using System;

using QUARATOR.Common;

namespace QUARATOR.Business.Address.DALDAVEL.Applications.Converters
{
    class AddressFieldFillingModeConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or a null parameter shows as false.
            if (value == null || parameter == null)
            {
                return false;
            }

            AddressFieldFillingMode vAddressFieldFillingMode = (AddressFieldFillingMode)value;
            // The parameter must be text that parses as an integer, or int.Parse throws. For
            // example, parameter "2" with the value UseAsIs gives true, and with LoadFromPost
            // gives false.
            int p = int.Parse(parameter.ToString());

            if (p == 1)
            {
                return vAddressFieldFillingMode == AddressFieldFillingMode.NotUse;
            }
            else if (p == 2)
            {
                return vAddressFieldFillingMode == AddressFieldFillingMode.UseAsIs;
            }
            else if (p == 3)
            {
                return vAddressFieldFillingMode == AddressFieldFillingMode.LoadFromPost;
            }

            return vAddressFieldFillingMode == AddressFieldFillingMode.NotUse;
        }

        /// <summary>
        /// A checked button returns the mode named by the parameter; an unchecked one leaves the
        /// bound value as it is.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int p = int.Parse(parameter.ToString());
            bool v = (bool)value;
            if (!v)
            {
                // Binding.DoNothing leaves the source untouched, so unchecking one toggle does not
                // overwrite the mode just set by another.
                return System.Windows.Data.Binding.DoNothing;
            }

            if (p == 1)
            {
                return AddressFieldFillingMode.NotUse;
            }
            else if (p == 2)
            {
                return AddressFieldFillingMode.UseAsIs;
            }
            else if (p == 3)
            {
                return AddressFieldFillingMode.LoadFromPost;
            }

            return AddressFieldFillingMode.NotUse;
        }


    }
}
