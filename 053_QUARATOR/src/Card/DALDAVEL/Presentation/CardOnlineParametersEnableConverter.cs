/*
 * Turns a nullable enable-flags value into a bool for WPF binding, where the converter parameter
 * names the flags to test. The result is true unless the value is present and lacks one of those
 * flags, and conversion only works one way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using QUARATOR.Business.Card;

namespace QUARATOR.Card.DALDAVEL.Presentation
{
    /// <summary>
    /// Gère l'activation des Checkboxes de choix pour les différents paramètres des cartes online
    /// </summary>
    [ValueConversion(typeof(RCardOnlineParametersEnableFlags?), typeof(bool))]
    public class CardOnlineParametersEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool retVal = true;

            RCardOnlineParametersEnableFlags? r = value as RCardOnlineParametersEnableFlags?;
            // A null value, or any object that is not this flags type, keeps the default of true.
            if(r != null)
            {   
                string s = parameter != null ? parameter.ToString():string.Empty;

                RCardOnlineParametersEnableFlags e;
                if(!string.IsNullOrEmpty(s) && Enum.TryParse<RCardOnlineParametersEnableFlags>(s, out e)){
                    // Every bit of the parsed parameter must be set, so a parameter that combines
                    // two flags gives false when the value holds only one of them.
                    retVal = ((r & e) == e);
                }
            }
            return retVal;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Target-to-source binding is rejected.
            throw new NotSupportedException();
        }
    }    
}
