/*
 * Shows an element for a single RFileObject only when the file's state matches the action named by
 * the converter parameter. The parameter text selects the state: "New" matches New, "InActive"
 * matches InActive and "Delete" matches Cancel. The result starts Collapsed, so a null or
 * non-RFileObject first value, a deleted file or any other parameter text leaves it hidden.
 */
using System;
using System.Windows;
using System.Windows.Data;

using QUARATOR.Business.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    public class AttachedFileActionToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            RFileObject attachedFileInfo = null;
            Visibility retVal = Visibility.Collapsed;
            string actionType = string.Empty;
            bool? narushen = false;

            // With a null parameter, actionType matches none of the names below.
            if (parameter != null)
                actionType = parameter.ToString();

            if (values.Length > 0)
                attachedFileInfo = (values[0] as RFileObject);

            if (values.Length > 1)
                narushen = (values[1] as bool?);

            if (attachedFileInfo != null)
            {
                // string.Equals here is ordinal and case-sensitive, so "new" would not match.
                if (actionType.Equals("New"))
                {
                    if (!attachedFileInfo.Deleted && attachedFileInfo.ApplicationState == RFileObjectStates.New)
                    {
                        retVal = Visibility.Visible;
                    }
                }
                else if (actionType.Equals("InActive"))
                {
                    if (!attachedFileInfo.Deleted && attachedFileInfo.ApplicationState == RFileObjectStates.InActive)
                    {
                        retVal = Visibility.Visible;
                    }
                }
                else if (actionType.Equals("Delete"))
                {
                    // The "Delete" action is tied to the Cancel state, not to the Deleted flag,
                    // which must be false here.
                    if (!attachedFileInfo.Deleted && attachedFileInfo.ApplicationState == RFileObjectStates.Cancel)
                    {
                        retVal = Visibility.Visible;
                    }
                }
            }

            return retVal;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
