using System;
using System.Runtime.InteropServices;

namespace QUARATOR.Core.Event.JMSBridge
{
    /// <summary>
    /// Entry points of the native message broker bridge library. Each call writes its error text,
    /// as an ANSI string, into the buffer given first and returns 0 on success (CreateSession2
    /// returns the new session id, 0 on failure).
    /// </summary>
    internal static class JMSBridge
    {
        private const string LibraryName = "JMSBridge.dll";

        [DllImport(LibraryName, CharSet = CharSet.Ansi)]
        public static extern int CreateSession2(IntPtr pErrorMessage, string brokerHost, int brokerPort, string destinationName, string destinationType);

        [DllImport(LibraryName, CharSet = CharSet.Ansi)]
        public static extern int SetConsumer(IntPtr pErrorMessage, int sessionId, string messageSelector);

        [DllImport(LibraryName, CharSet = CharSet.Ansi)]
        public static extern int ReceiveMessage(IntPtr pErrorMessage, int sessionId, IntPtr pMessage, int timeOut);

        [DllImport(LibraryName, CharSet = CharSet.Ansi)]
        public static extern int DestroySession(IntPtr pErrorMessage, int sessionId);
    }
}
