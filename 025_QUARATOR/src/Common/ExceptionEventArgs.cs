/*
 * Event argument that carries an exception. Only this assembly can create it, and the exception
 * cannot be replaced afterwards.
 */
using System;

namespace QUARATOR.Common
{
    public class ExceptionEventArgs : EventArgs
    {
        private readonly Exception _ex;

        internal ExceptionEventArgs(Exception ex)
        {
            this._ex = ex;
        }

        public Exception Exception
        {
            get
            {
                return this._ex;
            }
        }
    }
}
