/*
 * Holds the code-behind for a XAML view derived from RContentControl, together with a converter
 * that shows an RObject as its ID and name joined by " - " for display in bindings.
 */
namespace QUARATOR.ExternalSystem.DALDAVEL.Presentation
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using QUARATOR.Common;

    /// <summary>
    /// Interaction logic for NetworkAddressView.xaml
    /// </summary>
    public partial class RNetworkAddressView: QUARATOR.View.Core.RContentControl
    {
        public RNetworkAddressView()
        {
            this.InitializeComponent();
        }
    }

    [ValueConversion(typeof(RObject),typeof(string))]
    internal class ROwnerNameConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = String.Empty;
            if (value != null)
            {
                RObject robj = value as RObject;
                // Null and any value that is not an RObject yield an empty string. For example, ID
                // 12 and Name "Main" display as "12 - Main".
                if (robj != null)
                {
                    ret = robj.ID + " - " + robj.Name;
                }
            }
            return ret;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

}
