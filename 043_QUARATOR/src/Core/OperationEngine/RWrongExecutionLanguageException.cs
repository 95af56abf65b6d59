/*
 * Exception that always carries the fixed code OE003 together with the caller's message.
 */
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine
{
    public class RWrongExecutionLanguageException : RGeneralException
    {
        public RWrongExecutionLanguageException(string message)
            : base("OE003", message)
        { }
    }
}
