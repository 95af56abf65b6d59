namespace QUARATOR.Core
{
	/// <summary>
	/// Режим работы деятельности документа, передаваемый числом в параметре WorkMode;
	/// ноль (параметр не задан) - просмотр
	/// </summary>
	public enum WorkModeType
	{
		/// <summary>
		/// Просмотр
		/// </summary>
		View,
		/// <summary>
		/// Редактирование
		/// </summary>
		Edit,
		/// <summary>
		/// Создание
		/// </summary>
		New,
		/// <summary>
		/// Удаление
		/// </summary>
		Delete,
		/// <summary>
		/// Создание и выбор
		/// </summary>
		CreateAndSelect,
		/// <summary>
		/// Создание и выбор без участия пользователя
		/// </summary>
		AutoCreateAndSelect,
		/// <summary>
		/// Создание платежа по карте
		/// </summary>
		NewCardPayment,
		/// <summary>
		/// Создание банковского ордера со счёта невыясненных сумм
		/// </summary>
		NewBankOrderFromObscureSummAccount,
		/// <summary>
		/// Создание документа на возврат со счёта невыясненных сумм
		/// </summary>
		NewForReturnFromObscureSummAccount
	}
}
