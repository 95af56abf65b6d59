using System;
using QUARATOR.Common;

namespace QUARATOR.Core
{
    /// <summary>
    /// Error ocured when executing the sql statement.
    /// </summary>
    public class CYDALIXException : RGeneralException
    {
        public CYDALIXException(string sMessage) : base(sMessage)
        {
        }

        /// <summary>
        /// Keeps the original database error as InnerException for later diagnosis.
        /// </summary>
        public CYDALIXException(string sMessage, Exception inner) : base(sMessage, inner)
        {
        }
    }
}
