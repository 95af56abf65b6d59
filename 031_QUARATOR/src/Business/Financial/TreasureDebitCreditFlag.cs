namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Дебет или кредит. Используется для декодирования
    /// таблицы AccTreasure.F_DEBITCREDIT
    /// </summary>
    public enum TreasureDebitCreditFlag
    {
        /// <summary>
        /// Дебет.
        /// </summary>
        Debit = -1,
        /// <summary>
        /// Кредит.
        /// </summary>
        Credit = +1,
        /// <summary>
        /// Дебет и Кредит до определенной даты.
        /// </summary>
        Equivalent = 0,
        /// <summary>
        /// Neither debit nor credit: an item moved between registers or changing its state.
        /// </summary>
        None = Equivalent,
    }
}
