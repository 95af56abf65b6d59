using System;

namespace QUARATOR.Business.Agree
    {
    /// <summary>
    /// Флаги условия совершения операции по договору
    /// </summary>
    [Flags]
    internal enum RMOPSchemaPaymentConditionFlag : uint
        {
        /// <summary>
        /// AllBits sets all 32 bits of the uint, not only the one defined flag, so it also matches
        /// any bit added later.
        /// </summary>
        NoBits = 0u,
        CheckOverdraftDate = 1u,
        AllBits = 0xFFFFFFFFu
        }
    }
