/*
 * Turns a pipe-separated list of IDs into an observable collection of the matching SWIFTErrorCodes
 * entries. It differs from the semicolon-based converter only in its separator.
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

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [ValueConversion(typeof(object), typeof(ObservableCollection<RStandardCollectionItem>))]
    public class SWIFTRulesErrorsCodesConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty parts are dropped, so "3||7" yields "3" and "7". A null value throws on
            // ToString.
            string[] mas = value.ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            // Results keep the standard collection's order and IDs are compared as strings. IDs
            // with no matching entry are skipped without error.
            IEnumerable<IStandardCollectionItem> list = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SWIFTErrorCodes).Where(cur => mas.IndexOf(cur.ID.ToString()) >= 0);
            ObservableCollection<IStandardCollectionItem> newList = new ObservableCollection<IStandardCollectionItem>();
            foreach (IStandardCollectionItem cur in list)
            {
                newList.Add(cur);
            }
            return newList;

        }

        /// <summary>
        /// Works one way only and returns null.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
