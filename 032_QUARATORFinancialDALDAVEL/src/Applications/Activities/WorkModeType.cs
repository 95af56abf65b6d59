namespace QUARATOR.Financial.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// No values are given, so View is zero and is what an unset mode holds.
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
		New
	}
}
