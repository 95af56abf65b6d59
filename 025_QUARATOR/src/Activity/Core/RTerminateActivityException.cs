using System;

namespace QUARATOR.Activity.Core
{
    /// <summary>
    /// Исключения, используемое при получении активности статуса Terminated
    /// </summary>
    internal class RTerminateActivityException : Exception
    {
        /// <summary>
        /// Internal signal that an activity was terminated, not an error to report.
        /// </summary>
        internal RTerminateActivityException()
            : base()
        {

        }
    }

    /// <summary>
    /// Исключение, используемое при прерывании процесса выполнения операции
    /// </summary>
    internal class RCannotTerminateActivityException : System.Exception
    {
        /// <summary>
        /// Internal signal that the running operation cannot be stopped.
        /// </summary>
        public RCannotTerminateActivityException()
            : base()
        {

        }
    }
}
