/*
 * Bit flags for notification events, where the lowest bit marks a standard event.
 */
using System;

namespace QUARATOR.Business.ProviderServices.Notification
{
    [Flags]
    internal enum RNotifyEventFlags :uint
    {
        NoBits = 0x00000000,
        IsStandard = 0x00000001,
        AllBits = 0xFFFFFFFF
    };
}
