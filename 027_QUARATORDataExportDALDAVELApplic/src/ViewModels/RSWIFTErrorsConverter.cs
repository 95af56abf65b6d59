/*
 * Turns a semicolon-separated list of IDs into an observable collection of the matching entries
 * from the SWIFTErrorCodes standard collection, for one-way WPF binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Collection;
using QUARATOR.Core;
using System.Windows;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Globalization;
using QUARATOR.BusinessFactory;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [ValueConversion(typeof(object), typeof(ObservableCollection<RStandardCollectionItem>))]
    public class RSWIFTErrorsConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty parts are dropped, so "3;;7;" yields "3" and "7". The value must not be null,
            // because ToString is called on it.
            string[] mas = value.ToString().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Filters the standard collection rather than walking the input, so the results follow
            // the collection's order and an ID repeated in the input appears only once. IDs are
            // compared as text.
            IEnumerable<IStandardCollectionItem> list = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTErrorCodes).Where(cur => mas.IndexOf(cur.ID.ToString()) >= 0);
            ObservableCollection<IStandardCollectionItem> newList = new ObservableCollection<IStandardCollectionItem>();
            foreach (IStandardCollectionItem cur in list)
            {
                newList.Add(cur);
            }
            return newList;

        }

        /// <summary>
        /// Has no reverse conversion and returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
