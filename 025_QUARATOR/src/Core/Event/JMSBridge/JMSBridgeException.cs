/*
 * Turns native JMSBridge error codes into exception types that callers catch separately: 2103
 * becomes a timeout, 3106 a closed server and 1900 a failed connection. Any other code becomes a
 * plain JMSBridgeException that keeps the code and text. The string overload takes the code from
 * the start of the error text for calls that report failure without a numeric return.
 */
using System;

namespace QUARATOR.Core.Event.JMSBridge
{
    internal class JMSBridgeException : Exception
    {
        /// <summary>
        /// The code is the first four characters of the message. For example, "1900 ..." gives
        /// CouldNotConnect and "ab12 ..." fails to parse, giving a generic exception with code -1.
        /// Text that is blank or shorter than four characters leaves the code at 0, and the method
        /// then returns null.
        /// </summary>
        public static JMSBridgeException CreateJMSBridgeException(string errMessage)
        {
            JMSBridgeException error = null;
            int nErrCode = 0;
            if (!String.IsNullOrWhiteSpace(errMessage) && errMessage.Length >= 4)
            {
                string nErrCodeStr = errMessage.Substring(0, 4);
                if (!int.TryParse(nErrCodeStr, out nErrCode))
                {
                    nErrCode = -1;
                }
            }
            if (nErrCode != 0)
            {
                error = CreateJMSBridgeException(nErrCode, errMessage);
            }
            return error;
        }

        /// <summary>
        /// Always returns an exception. The three special types carry ErrorCode 0 and fixed text,
        /// so errMessage and the original code are not kept on them.
        /// </summary>
        public static JMSBridgeException CreateJMSBridgeException(int errCode, string errMessage)
        {
            JMSBridgeException error = null;
            if (errCode == 2103)
            {
                error = new JMSBridgeTimeoutException();
            }
            else if (errCode == 3106)
            {
                error = new JMSBridgeWasClosedException();
            }
            else if (errCode == 1900)
            {
                error = new JMSBridgeCouldNotConnectException();
            }
            else
            {
                error = new JMSBridgeException(errCode, errMessage);
            }
            return error;
        }

        /// <summary>
        /// The error text defaults to the code itself, for example 2103 gives the message "2103".
        /// </summary>
        public JMSBridgeException(int errorCode)
            : this(errorCode, errorCode.ToString())
        {
        }

        public JMSBridgeException(int errorCode, string errorMessage)
            : base(errorMessage)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }

    internal class JMSBridgeTimeoutException : JMSBridgeException
    {
        public JMSBridgeTimeoutException() : base(0, "Истекло время ожидания сообщения") { }
    }

    /// <summary>
    /// Код 3106 означает, что сервер разорвал соединение - 
    /// это особый вид исключения, которое нужно уметь обрабатывать
    /// при необходимости (например, переустановить соединение)
    /// </summary>
    internal class JMSBridgeWasClosedException : JMSBridgeException
    {
        public JMSBridgeWasClosedException() : base(0, "Сервер остановлен") { }
    }

    /// <summary>
    /// Broker недоступен
    /// </summary>
    internal class JMSBridgeCouldNotConnectException : JMSBridgeException
    {
        public JMSBridgeCouldNotConnectException() : base(0, "Could not connect to broker") { }
    }
}
