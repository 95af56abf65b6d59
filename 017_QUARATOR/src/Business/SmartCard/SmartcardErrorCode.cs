/*
 * Names the smart card API's result codes as unsigned values, so a native call's return can be
 * compared by name. Success is zero, and every failure listed shares the 0x8010 high word.
 */
namespace QUARATOR.Business.SmartCard
{
    /// <summary>
    /// Result codes of winscard.dll (SCARD_S_SUCCESS and the SCARD_E_* values the reader meets).
    /// </summary>
    internal enum SmartcardErrorCode : uint
    {
        /// <summary>
        /// Zero is the only success; the context handle's release counts a zero return as released.
        /// </summary>
        Success = 0,
        InternalError = 0x80100001,
        Cancelled = 0x80100002,
        InvalidHandle = 0x80100003,
        InvalidParameter = 0x80100004,
        InvalidTarget = 0x80100005,
        NoMemory = 0x80100006,
        InsufficientBuffer = 0x80100008,
        UnknownReader = 0x80100009,
        Timeout = 0x8010000A,
        SharingViolation = 0x8010000B,
        NoSmartcard = 0x8010000C,
        ReaderUnavailable = 0x80100017,
        NoService = 0x8010001D,
        ServiceStopped = 0x8010001E,
        NoReadersAvailable = 0x8010002E,
    }
}
