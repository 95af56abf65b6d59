using System;

namespace QUARATOR.Agree.Agree
{
    /// <summary>
    /// Методы расчета уровня процентной ставки (битовые флаги)
    /// </summary>
    [Flags]
    internal enum MethodBitsFlag : ushort
    {
        /// <summary>
        /// The values are single bits so several methods can be combined; AllBits is the OR of the
        /// eight defined bits (1 through 128 sum to 255).
        /// </summary>
        NoBits = 0,
        PlannedTermAgreement = 1,
        AgreementAmount = 2,
        CurrentAccountBalance = 4,
        PeriodBalanceAccount = 8,
        SeparateRateInitPayment = 16,
        ThresholdInterestPeriod = 32,
        FoldInterestPeriod = 64,
        CurrentTermAgreement = 128,
        AllBits = 255
    }

    /// <summary>
    /// Условия выбора процентной ставки
    /// </summary>
    [Flags]
    internal enum UsedConditionSelectRate : int
    {
        /// <summary>
        /// Conditions combine by OR; AllBits equals the sum of the nine defined bits, 1 through
        /// 256, which is 511.
        /// </summary>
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
        AllBits = 511
    }
}
