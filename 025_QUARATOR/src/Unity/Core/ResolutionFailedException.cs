/*
 * Resolution failure exception that can record the requested type's name as a string, whether
 * given as text or as a Type.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.Unity.Core
{
    public class ResolutionFailedException : RGeneralException
    {
        public ResolutionFailedException(string message) : base(message) { }

        public ResolutionFailedException(string message, Exception innerException) : base(message,innerException) { }

        public ResolutionFailedException(string message, string requestedTypeName, Exception innerException) : this(message,innerException)
        {
            RequestedTypeName = requestedTypeName;
        }

        /// <summary>
        /// Chains to the message-and-inner constructor, then stores the Type's ToString form.
        /// </summary>
        public ResolutionFailedException(string message, Type requestedTypeName, Exception innerException) : this(message, innerException)
        {
            RequestedTypeName = requestedTypeName.ToString();
        }

        /// <summary>
        /// Stays null when either of the first two constructors is used.
        /// </summary>
        public string RequestedTypeName { get; set; }
    }
}
