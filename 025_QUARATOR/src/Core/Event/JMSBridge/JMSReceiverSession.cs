/*
 * Adds message receiving to a native JMSBridge session. Each ReceiveMessage call allocates an
 * unmanaged buffer, calls the native receive under the session lock, and returns the text as a
 * string. A non-zero native result is turned into the matching JMSBridgeException type.
 */
using System;
using System.Runtime.InteropServices;

namespace QUARATOR.Core.Event.JMSBridge
{
    internal class JMSReceiverSession : JMSSession
    {
        internal JMSReceiverSession(string brokerHost, int brokerPort, string destinationName, string destinationType, string messageSelector)
            : base(brokerHost, brokerPort, destinationName, destinationType, messageSelector)
        { }

        /// <summary>
        /// Получение обновленных данных в виде строки
        /// </summary>
        public string ReceiveMessage(int timeOut)
        {
            string result = String.Empty;
            // A fresh buffer of MaxMessageBobyStringLen bytes (32000) is allocated for every call,
            // and the finally releases it even when an exception is thrown.
            IntPtr pMessage = Marshal.AllocHGlobal(MaxMessageBobyStringLen);
            try
            {
                // Shares SyncObject with JMSSession.Close, so a session cannot be destroyed while
                // a receive is in progress on the same object.
                lock (SyncObject)
                {
                    int iRet = JMSBridge.ReceiveMessage(m_pErrorMessage, objId, pMessage, timeOut);
                    if (iRet != 0)
                    {
                        // The native call writes its error text into the session's shared error
                        // buffer, and that text is passed along with the return code for mapping.
                        string strMessage = Marshal.PtrToStringAnsi(m_pErrorMessage);
                        JMSBridgeException errorCode = JMSBridgeException.CreateJMSBridgeException(iRet, strMessage);
                        if (errorCode != null)
                        {
                            throw errorCode;
                        }
                        else
                        {
                            throw new Exception(strMessage);
                        }
                    }
                    // Reached only when the native call returns 0. The buffer is read as a
                    // null-terminated ANSI string.
                    result = Marshal.PtrToStringAnsi(pMessage);
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pMessage);
            }

            return result;
        }
    }
}
