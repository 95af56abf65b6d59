namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// Modes for correcting, reversing or deleting postings. No values are given, so members number
	/// from zero in declaration order.
	/// </summary>
	public enum AccountingTransactionWorkModeType
	{
		/// <summary>
		/// Корректирующие проводки
		/// </summary>
		AdjustmentTransactions,
		/// <summary>
		/// Сторнирующие проводки
		/// </summary>
		ReverseTransactions,
		/// <summary>
		/// Корректировочная сторнировка
		/// </summary>
		AdjustmentThroughTheReversal,
		/// <summary>
		/// Корректировка по аналитическим счетам
		/// </summary>
		AdjustmentTransactionsByAnalyticalAccounts,
		/// <summary>
		/// Удаление проводок СПФ
		/// </summary>
		DeleteAccountingTransactions,
	}
}
