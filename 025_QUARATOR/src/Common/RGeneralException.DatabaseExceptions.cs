/*
 * Defines exceptions for database procedure outcomes: a base exception that can carry a procedure
 * name and an error collection, and two subclasses for not-found and too-many-rows results. The
 * subclasses reuse the base constructors, and those that take a procedure name pass a null error
 * collection.
 */
using System;
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Common
{
    public class RDBSavedException : RGeneralException
    {
        private string _ProcName;

        public RDBSavedException(string message) : base(message)
        {
        }

        public RDBSavedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// This is the only constructor that records the procedure name; every other constructor
        /// leaves ProcName null unless the setter is called later.
        /// </summary>
        public RDBSavedException(string message, string proc, IErrorCollection coll)
            : base(message, coll)
        {
            ProcName = proc;
        }

        public RDBSavedException(string message, IErrorCollection coll)
            : base(message, coll)
        {
        }

        public string ProcName
        {
            get { return _ProcName; }
            set { _ProcName = value; }
        }
    }

    public class RDBNotFoundException : RDBSavedException
    {
        public RDBNotFoundException(string message) : base(message)
        {
        }

        public RDBNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Routes through the three-argument base constructor so the procedure name is stored, with
        /// no error collection.
        /// </summary>
        public RDBNotFoundException(string message, string proc) : base(message, proc, null)
        {
        }
    }

    public class RDBTooManyRowsException : RDBSavedException
    {
        public RDBTooManyRowsException(string message) : base(message)
        {
        }

        public RDBTooManyRowsException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Same pattern as the not-found exception: the name is kept and the collection is null.
        /// </summary>
        public RDBTooManyRowsException(string message, string proc) : base(message, proc, null)
        {
        }
    }
}
