/*
 * Shows a per-file marker in Controller work mode when the action recorded for that file matches
 * the converter parameter. Bound values arrive by position: the RFileObject, a nullable bool, the
 * ImageFilesWorkModes value, and a dictionary mapping files to ControllerDocAttachedFilesAction.
 * The dictionary lookup uses the file object as key, so it depends on RFileObject's Equals and
 * GetHashCode. Every path defaults to Collapsed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

using QUARATOR.Business.Core;
using QUARATOR.Client.DALDAVEL.UI;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    public class AttachedFileControllerActionToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            RFileObject attachedFileInfo = null;
            Visibility retVal = Visibility.Collapsed;
            ImageFilesWorkModes? workMode = null;
            Dictionary<RFileObject, ControllerDocAttachedFilesAction> actionState = null;

            string actionType = string.Empty;
            bool? narushen = false;

            if (parameter != null)
                actionType = parameter.ToString();

            if (values.Length > 0)
                attachedFileInfo = (values[0] as RFileObject);

            if (values.Length > 1)
                narushen = (values[1] as bool?);

            if (values.Length > 2)
                workMode = (values[2] as ImageFilesWorkModes?);

            if (values.Length > 3)
                actionState = (values[3] as Dictionary<RFileObject, ControllerDocAttachedFilesAction>);

            // Both the file and the action map are required; without either, the result stays
            // Collapsed.
            if (attachedFileInfo != null && actionState != null)
            {
                ControllerDocAttachedFilesAction curState;

                // A file with no entry in the map, or any mode other than Controller, keeps the
                // element hidden.
                if (workMode != null && workMode == ImageFilesWorkModes.Controller &&
                    actionState != null && actionState.TryGetValue(attachedFileInfo, out curState))
                {
                    // Parameter "Approve" shows the element only for files recorded as Approve,
                    // and "Cancel" only for those recorded as Cancel. For example, a file mapped
                    // to Cancel is visible in the Cancel slot and hidden in the Approve slot, and
                    // any other parameter shows nothing.
                    if (actionType.Equals("Approve"))
                    {
                        if (curState == ControllerDocAttachedFilesAction.Approve)
                        {
                            retVal = Visibility.Visible;
                        }
                    }
                    else if (actionType.Equals("Cancel"))
                    {
                        if (curState == ControllerDocAttachedFilesAction.Cancel)
                        {
                            retVal = Visibility.Visible;
                        }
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
