/*
 * Holds the reports view, whose constructor only loads its markup. It also holds a converter that
 * labels a collection item with its ID in square brackets followed by its name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using QUARATOR.BankProduct.DALDAVEL.ViewModels;

namespace QUARATOR.BankProduct.Views
{
    /// <summary>
    /// Interaction logic for Reports.xaml
    /// </summary>
    public partial class Reports : QUARATOR.View.Core.RObservableContentControl
    {
        public Reports()
        {
            InitializeComponent();
        }
    }
    
    [ValueConversion(typeof(QUARATOR.Collection.IStandardCollectionItem), typeof(String))]
    class RPrintingFormNameEnabled : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            String name = string.Empty;

            if (value != null)
            {
                QUARATOR.Collection.IStandardCollectionItem item = value as QUARATOR.Collection.IStandardCollectionItem;

                // A null value, or one that does not implement IStandardCollectionItem, gives an
                // empty string. For example, an item with ID 12 and name Statement gives "[12]
                // Statement".
                if (item != null)
                {
                    // Concatenation turns a null Name into empty text, which leaves just "[12] ".
                    name = "[" + item.ID + "] " + item.Name;
                }
            }

            return name;

        }

        object IValueConverter.ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
