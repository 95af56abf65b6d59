using System;
using System.Runtime.InteropServices;

namespace QUARATOR.Business.SmartCard
{
    /// <summary>
    /// These are P/Invoke declarations for winscard.dll. Each call returns a status code in place
    /// of throwing, and SetLastError keeps the Win32 error available through
    /// Marshal.GetLastWin32Error.
    /// </summary>
    static class RSmartCardReaderNativeMethods
    {
        #region SCardEstablishContext  

        /// <summary>  
        /// Сообщает системе о необходимости установления контекста управления 
        /// смарт-картами и выделения всех необходимых ресурсов.
        /// </summary>  
        [DllImport("WINSCARD.DLL", EntryPoint = "SCardEstablishContext", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern UInt32 EstablishContext(ScopeOption scope, IntPtr reserved1, IntPtr reserved2, ref SmartcardContextSafeHandle context);
        #endregion SCardEstablishContext

        #region SCardReleaseContext

        /// <summary>  
        /// Закрывается контекст управления смарт-картой. 
        /// </summary>  
        [DllImport("WINSCARD.DLL", EntryPoint = "SCardReleaseContext", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern UInt32 ReleaseContext(IntPtr context);
        #endregion SCardReleaseContext

        #region SCardListReaders

        /// <summary>  
        /// Функция SCardListReaders предоставляет список картридеров, зарегистрированных в системе считывающих информацию со смарт-карт.
        /// </summary>  
        [DllImport("WINSCARD.DLL", EntryPoint = "SCardListReaders", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern UInt32 ListReaders(SmartcardContextSafeHandle context, String groups, String readers, ref int size);
        #endregion SCardListReaders

        #region SCardGetStatusChange  

        /// <summary>  
        /// Функция SCardGetStatusChange дожидается изменения статуса устройства считывания информации со смарт-карты. 
        /// </summary>  
        [DllImport("WINSCARD.DLL", EntryPoint = "SCardGetStatusChange", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern UInt32 GetStatusChange([In, Out]  SmartcardContextSafeHandle context, [In, Out] int timeout, [In, Out] ReaderState[] states, [In, Out] int count);
        #endregion SCardGetStatusChange

        #region SCardConnect  

        /// <summary>  
        /// Устанавливает соединение между смарт-картой и картридером
        /// </summary>  
        [DllImport("winscard.dll", EntryPoint = "SCardConnect", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern UInt32 CardConnect(
            [In, Out] SmartcardContextSafeHandle context,
            [MarshalAs(UnmanagedType.LPTStr)] String szReader,
            uint dwShareMode,
            uint dwPreferredProtocols,
            ref SmartcardContextSafeHandle Cardcontext,
            IntPtr pdwActiveProtocol );
        #endregion SCardConnect

        #region SCardDisconnect  

        /// <summary>  
        ///  Завершается соединение между контекстом управления смарт-картой и сменной смарт-картой.
        /// </summary>  
        [DllImport("winscard.dll", EntryPoint = "SCardDisconnect", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern UInt32 CardDisconnect([In, Out] SmartcardContextSafeHandle hCard, int dwDisposition);
        #endregion SCardDisconnect

        #region SCardTransmit

        /// <summary>  
        /// Выдает указанную информацию на смарт-карту и получает ответ от смарт-карты.
        /// </summary>  
        [DllImport("winscard.dll", EntryPoint = "SCardTransmit", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern uint CardTransmit(
            [In, Out] SmartcardContextSafeHandle hCard,
                        [In] ref SCard_IO_Request pioSendPci,
                        byte[] pbSendBuffer,
                        uint cbSendLength,
                        ref SCard_IO_Request pioRecvPci,
                        [Out] byte[] pbRecvBuffer,
                        out UInt32 pcbRecvLength
            );
        #endregion SCardTransmit
    }

    /// <summary>  
    /// Индентификационный номер протокола (структура SCARD_IO_REQUEST). 
    /// </summary>  
    public struct SCard_IO_Request
    {
        /// <summary>
        /// The field order and the 32-bit sizes follow the SCARD_IO_REQUEST layout, because the
        /// struct is passed by reference to SCardTransmit.
        /// </summary>
        public UInt32 m_dwProtocol;
        public uint m_cbPciLength;
    }

    #region Enums

    /// <summary>  
    /// Enum описывающий тип соединения
    /// </summary>  
    public enum SHARE
    {
        /// <summary>
        /// The numbers are passed straight through as SCardConnect's dwShareMode.
        /// </summary>
        Exclusive = 1,  //Эксклюзивный
        Shared = 2,     //Общий,
        Direct = 3      //Напрямую
    }

    /// <summary> 
    /// Enum указывающий метод отключение смарт-карточки
    /// </summary>  
    public enum DISCONNECT
    {
        /// <summary>
        /// The numbers are passed straight through as SCardDisconnect's dwDisposition.
        /// </summary>
        Leave = 0,
        Reset = 1,
        Unpower = 2,
        Eject = 3
    }

    /// <summary>  
    /// Enum указывающий протокол работы с Смарт-картой 
    /// </summary>  
    enum PROTOCOL
    {
        /// <summary>
        /// Не определенный
        /// </summary>
        Undefined = 0x00000000,
        /// <summary>
        /// Используемый по умолчанию. Отправляет данные по байтам, через флаг IO.
        /// </summary>   
        T0 = 0x00000001,
        /// <summary>
        ///  Экономичный больший по размеру протокол. Отправляет пакет целиком.
        /// </summary>  
        T1 = 0x00000002,
        /// <summary>
        /// Необработанный протокол передачи данных.
        /// </summary>
        Raw = 0x00010000,
        /// <summary>
        /// The card's attribute, such as the card's ATR, is used to determine the communications protocol (T=0 or T=1).
        /// </summary>
        Default = unchecked((int)0x80000000),
        /// <summary>
        /// Любой из протоколов.
        /// </summary>
        T0orT1 = T0 | T1
    }

    /// <summary>  
    /// Enum указывающий область действия при получении контекста
    /// </summary>  
    enum ScopeOption
    {
        /// <summary>
        /// The numbers follow declaration order, None 0, Terminal 1 and System 2, and are sent as
        /// SCardEstablishContext's scope.
        /// </summary>
        None,
        Terminal,
        System
    }

    /// <summary>  
    /// Значения состояния смарт-карты
    /// </summary>  
    enum CardState
    {
        /// <summary>
        /// Each value holds a single bit, so a reader's state can combine them; for example Present
        /// | InUse = 288.
        /// </summary>
        None = 0,
        Ignore = 1,
        Changed = 2,
        Unknown = 4,
        Unavailable = 8,
        Empty = 16,
        Present = 32,
        AttributeMatch = 64,
        Exclusive = 128,
        InUse = 256,
        Mute = 512,
        Unpowered = 1024,
    }
    #endregion Enums
}
