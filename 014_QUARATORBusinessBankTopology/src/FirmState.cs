/*
 * Firm states, declared as flags: user-defined, activated or blocked.
 */
namespace QUARATOR.Business.BankTopology
{
    using System;
    [Flags]
    public enum FirmState
    {
        UserDefined = -1,
        Activated = 0,
        Blocked = 1
    }
}
