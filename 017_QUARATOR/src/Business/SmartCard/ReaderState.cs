using System;
using System.Runtime.InteropServices;

namespace QUARATOR.Business.SmartCard
{
    /// <summary>
    /// The state of one card reader as SCardGetStatusChange reads and writes it (the SCARD_READERSTATE layout).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    internal struct ReaderState
    {
        /// <summary>
        /// Имя картридера
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Reader;

        public IntPtr UserData;

        /// <summary>
        /// Состояние, известное вызывающему
        /// </summary>
        public CardState CurrentState;

        /// <summary>
        /// Состояние, сообщённое системой
        /// </summary>
        public CardState EventState;

        public int AtrLength;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 36)]
        public byte[] Atr;
    }
}
