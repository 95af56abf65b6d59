/*
 * Exception that passes its message, and optionally a causing exception, straight to Exception.
 */
using System;

namespace QUARATOR.Collection.Builder
{
    public class IfElseConditionBlockParseException : Exception
    {
        public IfElseConditionBlockParseException(string message) : base(message) { }

        /// <summary>
        /// The cause becomes InnerException.
        /// </summary>
        public IfElseConditionBlockParseException(string message, Exception ex) : base(message, ex) { }
    }
}
