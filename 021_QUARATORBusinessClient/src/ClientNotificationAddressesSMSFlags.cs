/*
 * Combinable bit flags for the SMS capabilities of a notification address.
 */
using System;

namespace QUARATOR.Business.Client
{
    [Flags]
    public enum ClientNotificationAddressesSMSFlags
    {
        NoBits = 0,
        SupportMMS = 1,
        SupportCyrillic = 2
    }
}
