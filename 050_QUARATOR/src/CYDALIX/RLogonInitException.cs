/*
 * Signals a refused session start-up, passing only a message to RGeneralException.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.CYDALIX
{
    public class RLogonInitException : RGeneralException
    {
        public RLogonInitException(String sMessage) : base(sMessage) { }
    }
}
