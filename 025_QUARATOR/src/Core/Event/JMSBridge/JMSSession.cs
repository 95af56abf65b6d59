/*
 * Owns one native JMSBridge session, identified by objId, and an unmanaged error-text buffer that
 * every native call writes into. The constructor creates the session and its consumer, throwing
 * typed JMSBridgeExceptions on failure. Close, which disposal also calls, destroys the native
 * session and frees the buffer. Subclasses such as JMSReceiverSession use objId and the buffer
 * between those two points.
 */
using System;
using System.Runtime.InteropServices;
using QUARATOR.Configuration.Core;
using QUARATOR.Protocol.Core;
using QUARATOR.Common.Unmanaged.UnmanagedPacker;

namespace QUARATOR.Core.Event.JMSBridge
{
    internal abstract class JMSSession : RDisposableObject
    {
        /// <summary>
        /// Native session handle. 0 means there is no live session, and Close then does nothing.
        /// </summary>
        protected int objId;
        protected IntPtr m_pErrorMessage;
        /// <summary>
        /// Both sizes are byte counts used with Marshal.AllocHGlobal for the error and message
        /// buffers.
        /// </summary>
        protected static int MaxErrorStringLen = 2048;
        protected static int MaxMessageBobyStringLen = 32000;

        public JMSSession(string brokerHost, int brokerPort, string destinationName, string destinationType, string messageSelector)
        {
            // Allocated before any native call because CreateSession2 and SetConsumer report their
            // errors by writing into this buffer.
            m_pErrorMessage = Marshal.AllocHGlobal(MaxErrorStringLen);
            try
            {
                objId = JMSBridge.CreateSession2(m_pErrorMessage, brokerHost, brokerPort, destinationName, destinationType);
                // A returned id of 0 signals failure, and the code is parsed from the leading
                // digits of the error text. If the string overload returns null, no exception is
                // thrown at this point.
                if (objId == 0)
                {
                    string strMessage = Marshal.PtrToStringAnsi(m_pErrorMessage);
                    JMSBridgeException errorCode = JMSBridgeException.CreateJMSBridgeException(strMessage);
                    if (errorCode != null)
                    {
                        throw errorCode;
                    }
                }
                // Attaches the consumer with the given selector. A non-zero result is mapped
                // through the numeric overload, which always yields an exception.
                int iRet = JMSBridge.SetConsumer(m_pErrorMessage, objId, messageSelector);
                if (iRet != 0)
                {
                    string strMessage = Marshal.PtrToStringAnsi(m_pErrorMessage);
                    JMSBridgeException errorCode = JMSBridgeException.CreateJMSBridgeException(iRet, strMessage);
                    if (errorCode != null)
                    {
                        throw errorCode;
                    }
                }
            }
            catch (Exception)
            {
                // A constructor that throws leaves no object to dispose, so the buffer is freed
                // here before the exception is rethrown.
                if (m_pErrorMessage != IntPtr.Zero) Marshal.FreeHGlobal(m_pErrorMessage);
                throw;
            }
        }

        protected override void Disposing(bool bDirectlyDispose)
        {
            // Close runs before base disposal so the native session is destroyed while the base
            // object is still intact.
            Close();
            base.Disposing(bDirectlyDispose);
        }

        public void Close()
        {
            if (objId != 0)
            {
                lock (SyncObject)
                {
                    try
                    {
                        // On success, objId is reset to 0 so a second Close skips the native call.
                        // On failure objId keeps its value, and the mapped exception is thrown.
                        int iRet = JMSBridge.DestroySession(m_pErrorMessage, objId);
                        if (iRet != 0)
                        {
                            string strMessage = Marshal.PtrToStringAnsi(m_pErrorMessage);
                            throw JMSBridgeException.CreateJMSBridgeException(iRet, strMessage);
                        }
                        else
                        {
                            objId = 0;
                        }
                    }
                    finally
                    {
                        // The error buffer is released whether DestroySession succeeds or throws.
                        // Setting the pointer to zero prevents it from being freed twice.
                        if (m_pErrorMessage != IntPtr.Zero) 
                        { 
                            Marshal.FreeHGlobal(m_pErrorMessage);
                            m_pErrorMessage = IntPtr.Zero;
                        }
                    }
                }
            }
        }
    }
}
