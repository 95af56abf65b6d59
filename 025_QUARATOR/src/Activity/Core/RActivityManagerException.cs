/*
 * Exception for activity-factory rule violations; the message passes straight to
 * RGeneralException.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Activity.Core
{
    public class RActivityManagerException : RGeneralException
    {

        public RActivityManagerException(String message)
            : base(message)
        {

        }

    }
}
