/*
 * Decides whether an element bound to a file collection is shown. It reads up to three bound
 * values by position: a ROwnerFileObjectCollection, a nullable bool and an ImageFilesWorkModes
 * value. A missing or mistyped value becomes null, and with no collection the result stays
 * Visible.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using QUARATOR.Business.Core;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    public class ActualAttachedFilesToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
    System.Globalization.CultureInfo culture)
        {
            ROwnerFileObjectCollection list = null;
            Visibility retVal = Visibility.Visible;
            ImageFilesWorkModes? workMode = null;
            bool? narushen = false;

            if (values.Length > 0)
                list = (values[0] as ROwnerFileObjectCollection);

            if (values.Length > 1)
                narushen = (values[1] as bool?);

            if (values.Length > 2)
                workMode = (values[2] as ImageFilesWorkModes?);

            if (list != null)
            {
                if (workMode != null)
                {
                    // Once any work mode is bound, the default flips to Collapsed, so only the
                    // Controller mode can make the element visible.
                    retVal = Visibility.Collapsed;
                    if (workMode == ImageFilesWorkModes.Controller && workMode != null)
                    {
                        // Visible when at least one file is a non-deleted New file, or when any
                        // file is InActive or Cancel whether deleted or not; for example, a
                        // collection holding just one deleted Cancel file still shows.
                        if (list.Where(p => ((!p.Deleted && p.ApplicationState == RFileObjectStates.New)
                            || (p.ApplicationState == RFileObjectStates.InActive) || (p.ApplicationState == RFileObjectStates.Cancel))).FirstOrDefault() != null)
                        {
                            retVal = Visibility.Visible;
                        }
                    }
                }
                else
                {
                    // With no work mode, the element hides unless some non-deleted file is
                    // Handled, so an empty collection collapses it.
                    if (list.Where(p => (!p.Deleted && p.ApplicationState == RFileObjectStates.Handled)).FirstOrDefault() == null)
                    {
                        retVal = Visibility.Collapsed;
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
