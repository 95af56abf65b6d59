/*
 * Finds one field of a SWIFT message by the text of the binding's ConverterParameter and returns
 * that field's Value. It returns an empty string when the input is not an RSWIFTMessageMT or no
 * field matches.
 */
using System;
using System.Linq;
using Culture = System.Globalization;
using System.Windows.Data;
using System.Collections.ObjectModel;



namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [ValueConversion(typeof(object), typeof(ObservableCollection<>))]
    public class RFieldFindSWIFTMessageConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, Culture.CultureInfo culture)
        {
            RSWIFTMessageMT msg = value as RSWIFTMessageMT;
            RSWIFTMessageField msgField = null;
            if (msg != null)
            {
                // && binds tighter than ||, so a field matches in one of two ways. Either it has
                // type 10069 and its code joined with its option equals the parameter (code "A"
                // plus option "B" matches "AB"), or it has type 10079 and its StringID equals the
                // parameter. The first match wins, and the parameter must not be null.
                msgField = msg.FieldsCollection.FirstOrDefault(cur => cur.TypicalFieldType == 10069 &&
                    cur.TypicalField.Code+cur.Option == parameter.ToString() ||
                    cur.TypicalFieldType == 10079 &&
                    (cur.TypicalField as RSWIFTMessageSystemTypicalField).StringID == parameter.ToString());
            }
            if (msgField == null)
            {
                return String.Empty;
            }
            return msgField.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, Culture.CultureInfo culture)
        {
            return null;
        }
    }
}
