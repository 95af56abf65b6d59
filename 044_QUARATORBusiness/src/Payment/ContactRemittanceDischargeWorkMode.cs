namespace QUARATOR.Business.Payment
{
    /// <summary>
    /// No values are given, so DischargeMode = 0 is both the implicit value and the default.
    /// </summary>
    public enum ContactRemittanceDischargeWorkMode
    {
        /// <summary>
        /// Режим отработки платежей
        /// </summary>
        DischargeMode,

        /// <summary>
        /// Режим отработки выдачи возвращенных платежей
        /// </summary>
        ReturnMode
    }
}
