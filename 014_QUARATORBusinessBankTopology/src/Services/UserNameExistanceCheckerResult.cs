/*
 * Bit flags marking whether a checked name or login exists.
 */
using System;

namespace QUARATOR.Business.BankTopology.Services
{
    [Flags]
    public enum UserNameExistanceCheckerResult : int
    {
        NoBits = 0x000,
        NameExists = 0x001,
        LoginExists = 0x200
    }
}
