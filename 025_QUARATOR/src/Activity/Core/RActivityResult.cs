/*
 * Carries an activity's outcome as a status, an optional exception and an optional result value;
 * the exception-taking constructors always set the status to Error.
 */
using System;
using QUARATOR.Activity;
namespace QUARATOR.Activity.Core
{
    public class RActivityResult:IActivityResult
    {
        private ActivityResultStatus m_Status;
        private Exception m_ActivityException;

        /// <summary>
        /// ResultObject and ActivityException stay null here.
        /// </summary>
        public RActivityResult(ActivityResultStatus status)
        {
            m_Status = status;
        }

        public RActivityResult(ActivityResultStatus status, object value)
        {
            m_Status = status;
            this.ResultObject = value;
        }

        /// <summary>
        /// Chains to the two-argument form with a null value, so ResultObject stays null.
        /// </summary>
        public RActivityResult(Exception exception):this(exception,null)
        {
           
        }

        public RActivityResult(Exception exception,object value) 
        {
            m_Status = ActivityResultStatus.Error;
            m_ActivityException = exception;
            this.ResultObject = value;
        }

        /// <summary>
        /// Each access builds a new instance rather than returning a shared one.
        /// </summary>
        public static IActivityResult Ok
        {
            get { return new RActivityResult(ActivityResultStatus.Ok); }
        }

        public static IActivityResult Cancel
        {
            get { return new RActivityResult(ActivityResultStatus.Cancel); }
        }

   

        public ActivityResultStatus Status
        {
            get { return m_Status; }
        }


        public Exception ActivityException
        {
            get { return this.m_ActivityException; }
        }

        /// <summary>
        /// Only the constructors set this; the private setter keeps it read-only outside the class.
        /// </summary>
        public object ResultObject { get; private set; }
    }
}
