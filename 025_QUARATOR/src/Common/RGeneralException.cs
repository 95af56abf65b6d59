/*
 * An exception that carries its details as an error collection. Every constructor ends in the
 * three-argument one. That constructor merges the supplied errors with errors built from the inner
 * exception. If both are empty, it falls back to a single `"TEXT"` error holding the message.
 */
using System;
using System.Collections.Generic;
using QUARATOR.Core;

namespace QUARATOR.Common
{
  public class RGeneralException : System.SystemException
  {
    IErrorCollection m_pErrorCollection;
    public RGeneralException(string message, IErrorCollection errorCollection, Exception innerException)
      : base(message, innerException)
    {
      RErrorCollection ec = new RErrorCollection();
      if (errorCollection != null)
        ec.AddRange(errorCollection);
      if (innerException != null)
        ec.AddRange(new RErrorCollection(innerException));
      // Example: `new RGeneralException("Disk full")` has no collection and no inner exception, so
      // the collection holds exactly one error, `("TEXT", "Disk full")`.
      if (ec.Count == 0 && !string.IsNullOrEmpty(message))
        ec.Add(new RError("TEXT", message));

      m_pErrorCollection = ec;
    }
    public RGeneralException(string message, IErrorCollection errorCollection)
      : this(message, errorCollection, null)
    {
    }
    /// <summary>
    /// `errorCollection` must not be null here, because its text becomes the message.
    /// </summary>
    public RGeneralException(IErrorCollection errorCollection)
      : this(errorCollection.ToString(), errorCollection)
    { 
    }
    public RGeneralException(IErrorCollection errorCollection, Exception innerException)
      : this(errorCollection.ToString(), errorCollection, innerException)
    { 
    }
    public RGeneralException(string message)
      : this(message, (IErrorCollection)null) 
    { 
    }
    /// <summary>
    /// The message is passed as the parameters of an error whose code is `"TEXT"`.
    /// </summary>
    public RGeneralException(string message, Exception innerException)
      : this("TEXT", message, innerException)
    { 
    }

    public RGeneralException(string sErrorCode, string sErrorParameters)
      : this(new RErrorCollection(sErrorCode, sErrorParameters))
    { 
    }
    public RGeneralException(IError error)
      : this(new RErrorCollection(error))
    { 
    }
    public RGeneralException(string sErrorCode, string sErrorParameters, Exception innerException)
      : this(new RErrorCollection(sErrorCode, sErrorParameters), innerException)
    { 
    }

    public RErrorCollection ErrorCollection { get { return m_pErrorCollection as RErrorCollection; } }

    /// <summary>
    /// Reports the error collection's text in place of the default message and stack trace.
    /// </summary>
    public override string ToString()
    {
      return ErrorCollection.ToString();
    }
  }
}
