/*
 * Shows any exception in the current environment's validation result form: an RGeneralException
 * with its own error collection, and any other exception wrapped in a new error collection.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels
{
    class ExceptionHandler
    {
        public static void Handle(Exception ex)
        {
            if (ex is RGeneralException)
            {
                RGeneralException rex = (RGeneralException)ex;
                REnvironment.Current.ValidateResultForm.ShowErrors(rex.ErrorCollection);
            }
            else
            {
                RErrorCollection rErr = new RErrorCollection(ex);
                REnvironment.Current.ValidateResultForm.ShowErrors(rErr);
            }
        }
    }
}
