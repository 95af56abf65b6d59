/*
 * Maps a pipe-separated list of numeric IDs to typical phase objects, with one
 * RTypicalPhase.GetTypicalPhase lookup per ID, in input order.
 */
using System;
using QUARATOR.Core;
using System.Windows;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Linq;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.TypeManager;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [ValueConversion(typeof(object), typeof(ObservableCollection<ITypicalPhase>))]
    public class SWIFTRulesPhasesNamesConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty parts are dropped, so "" gives an empty collection. A null value throws on
            // ToString.
            string[] lst = value.ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var newList = new ObservableCollection<ITypicalPhase>();
            for (int i = 0; i < lst.Count<string>(); i++)
            {                
                // Each part must parse as a 64-bit integer, or Int64.Parse throws. Duplicate IDs
                // produce repeated entries.
                newList.Add(RTypicalPhase.GetTypicalPhase(Int64.Parse(lst[i])));
            }
            return newList;
        }

        /// <summary>
        /// Returns null because back conversion is not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
