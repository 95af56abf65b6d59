/*
 * Declares an internal [Flags] enum of nine conditions that can take part in choosing an interest
 * rate, each held in one bit of an int.
 */
using System;

namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// Условия выбора процентной ставки
    /// </summary>
    [Flags]
    internal enum UsedConditionSelectRate : int
    {
        NoBits = 0,
        IsTermAgreement = 1,
        IsAmountInitialPayment = 2,
        IsAccountBalance = 4,
        IsTermAccountBalance = 8,
        IsMinThresholdInterestPeriod = 16,
        IsMinFoldInterestPeriod = 32,
        IsSourceInitialBalance = 64,
        IsAmountChoice = 128,
        IsUsedBalanceStartThresholdPeriod = 256,
        /// <summary>
        /// AllBits = 511 = 2^9 − 1, with every listed condition set.
        /// </summary>
        AllBits = 511
    }
}
