namespace QUARATOR.Business.Financial
{
	/// <summary>
	/// Интерфейс менеджера счетов.
	/// </summary>
	public interface IAccountManager
	{
		/// <summary>
		/// Looks up an account by number without naming a date.
		/// </summary>
		IAccount GetAccountByNumber(string sAccountNumber);

		/// <summary>
		/// Looks up an account by number as of the given date. An account that is closed or not yet
		/// open on that date may therefore be resolved differently.
		/// </summary>
		IAccount GetAccountByNumber(string sAccountNumber, System.DateTime dtActiveDate);

		/// <summary>
		/// Проверяет корректность ключа счета.
		/// </summary>
		bool CheckAccountKey(string p_sAccountNumber, string p_sBIK, bool p_bIsBankAccount);
	}
}
