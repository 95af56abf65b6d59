/*
 * Turns a SWIFT message into the text of its copy field for one-way binding. It returns the Value
 * of the first field whose typical field type is 10069 and whose typical field code is
 * "<COPY_MT>". It returns an empty string when the input is not an RSWIFTMessageMT or no field
 * matches.
 */
using System;
using System.Linq;
using Culture = System.Globalization;
using System.Windows.Data;
using System.Collections.ObjectModel;



namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    [ValueConversion(typeof(object), typeof(ObservableCollection<>))]
    public class RCopyFieldSWIFTMessageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, Culture.CultureInfo culture)
        {
            RSWIFTMessageMT msg = value as RSWIFTMessageMT;
            RSWIFTMessageField msgField = null;
            if (msg != null)
            {
                msgField = msg.FieldsCollection.FirstOrDefault(cur => cur.TypicalFieldType == 10069 &&
                    cur.TypicalField.Code == "<COPY_MT>");
            }
            if (msgField == null)
            {
                return String.Empty;
            }
            return msgField.Value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, Culture.CultureInfo culture)
        {
            // Edits from the target are not converted back, so null is returned.
            return null;
        }
    }
}
