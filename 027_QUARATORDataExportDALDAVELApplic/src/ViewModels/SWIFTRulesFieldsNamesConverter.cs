/*
 * Resolves a pipe-separated list of numeric IDs into SWIFT message typical field objects through
 * the business object factory, with one lookup per ID, for display binding.
 */
using System;
using QUARATOR.Core;
using System.Windows;
using System.Windows.Data;
using System.Collections.ObjectModel;
using System.Linq;
using QUARATOR.BusinessFactory;

namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [ValueConversion(typeof(object), typeof(ObservableCollection<ISWIFTMessageTypicalField>))]
    public class SWIFTRulesFieldsNamesConverter : IValueConverter
    {

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty parts are dropped, and each remaining part must parse as a decimal or
            // Decimal.Parse throws.
            string[] lst = value.ToString().Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            ObservableCollection<ISWIFTMessageTypicalField> fieldsList = new ObservableCollection<ISWIFTMessageTypicalField>();
            for (int i = 0; i < lst.Count<string>(); i++)
            {                
                // Keeps the input order and any duplicates. If the factory returns an object that
                // is not an ISWIFTMessageTypicalField, the as cast adds null.
                fieldsList.Add(RBusinessObjectFactory.Current.GetObject(Decimal.Parse(lst[i]), RObjectStandardTypes.RSWIFTMessageTypicalField) as ISWIFTMessageTypicalField);
            }
            return fieldsList;
        }

        /// <summary>
        /// Returns null, so the conversion runs one way only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }

        #endregion
    }
}
