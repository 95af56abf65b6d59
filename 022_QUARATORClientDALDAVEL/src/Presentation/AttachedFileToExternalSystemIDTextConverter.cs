/*
 * Produces the text shown for a file's subscription in a given external system. The first bound
 * value is the RFileObject and the second the IExternalSystem. The file's
 * ExternalSystemSubscribeCollection is searched with FindBy for that system, and the matching
 * entry's Name is returned.
 */
using System;
using System.Windows;
using System.Windows.Data;
using QUARATOR.Business.Core;
using QUARATOR.Business.ExternalSystem;

namespace QUARATOR.Client.DALDAVEL.Presentation
{
    public class AttachedFileToExternalSystemIDTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
    System.Globalization.CultureInfo culture)
        {
            string result = string.Empty;

            RFileObject attachedFileInfo = null;
            IExternalSystem externalSystem = null;

            if (values.Length > 0)
                attachedFileInfo = (values[0] as RFileObject);

            if (values.Length > 1)
                externalSystem = (values[1] as IExternalSystem);

            // A missing input, or no subscription found for the system, yields an empty string
            // rather than null, so the bound text goes blank.
            if (attachedFileInfo != null && externalSystem != null)
            {
                var extSystemSubscribe = attachedFileInfo.ExternalSystemSubscribeCollection
                    .FindBy(externalSystem);

                if (extSystemSubscribe != null)
                {
                    result = extSystemSubscribe.Name;
                }
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
