/*
 * Holds the bank product view, whose constructor only loads its markup. It also holds a converter
 * that turns a list of named values into a bool, true only when the list has at least one item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using QUARATOR.BankProduct.DALDAVEL.ViewModels;
using System.Windows.Media.Animation;
using QUARATOR.Core;

namespace QUARATOR.BankProduct.DALDAVEL.Views
{
    /// <summary>
    /// Interaction logic for RBankProductView.xaml
    /// </summary>
    public partial class RBankProductView : QUARATOR.View.Core.RContentControl
    {
        public RBankProductView()
        {
            InitializeComponent();
        }
    }

    [ValueConversion(typeof(List<INamedValue>), typeof(bool))]
    class RNamedValueListCountToBool : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool res = false;

            // Null gives false. For example, a list with two items gives true and an empty list
            // gives false.
            if (value != null)
            {
                // Direct cast, so a value that is not a List<INamedValue> throws
                // InvalidCastException rather than giving false.
                List<INamedValue> list = (List<INamedValue>)value;

                if (list.Count() > 0)
                {
                    res = true;
                }
            }   

            return res;
        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
