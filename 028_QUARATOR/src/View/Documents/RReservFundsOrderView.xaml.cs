/*
 * Holds the code-behind for RReservFundsOrderView and two one-way WPF converters used by its
 * bindings. RClientNameConverter joins a natural person's three name parts with spaces.
 * RObjectEmptyToBool reports whether an object carries a positive ID. Both return a neutral value
 * for null or a wrong type: an empty string or false. Their ConvertBack throws
 * NotSupportedException.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Controls.Xaml;
using QUARATOR.View.Core;

namespace QUARATOR.View.Documents
{
    /// <summary>
    /// Логика взаимодействия для RReservFundsOrderView.xaml
    /// </summary>
    public partial class RReservFundsOrderView : RContentControl
    {
        public RReservFundsOrderView()
        {
            InitializeComponent();
        }
    }

    [ValueConversion(typeof(INatural), typeof(String))]
    class RClientNameConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string ret = string.Empty;
            if (value != null)
            {
                INatural natural = value as INatural;
                if (natural != null)
                {
                    // Null parts become empty but the spaces stay, so the parts "A", "B" and null
                    // give "A B ".
                    ret = natural.NAMF + " " + natural.NAMI + " " + natural.NAMO;
                }
            }
            return ret;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
    [ValueConversion(typeof(IObject), typeof(bool))]
    class RObjectEmptyToBool : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool ret = false;
            if (value != null)
            {
                IObject obj = value as IObject;
                if (obj != null)
                {
                    // Only a positive ID counts as present. An ID of 0 or a negative ID gives
                    // false, as do null and non-IObject values.
                    if (obj.ID > 0)
                    {
                        ret = true;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Write-back is not supported, so a binding using this converter must be one-way.
        /// </summary>
        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
