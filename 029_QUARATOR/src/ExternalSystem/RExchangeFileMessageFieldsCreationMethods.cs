namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// How message fields are built or parsed when a file is exchanged.
	/// </summary>
	public enum RExchangeFileMessageFieldsCreationMethods
	{
		#region Members

		/// <summary>
		/// Стандартная обработка полей сообщения
		/// </summary>
		Standart = 0,

		/// <summary>
		/// Обработка битовых полей сообщения
		/// </summary>
		BitMaps,

		/// <summary>
		/// Обработка полей сообщения, отделенных разделителями
		/// </summary>
		Separator,

		/// <summary>
		/// Сообщение в строку
		/// </summary>
		Whole,

		/// <summary>
		/// Сообщение формируется пользовательской функцией (процедурой): код способа -1
		/// </summary>
		CustomFunction,

		/// <summary>
		/// Kept far from the real methods so that adding members never collides with it.
		/// </summary>
		Unknow = 999

		#endregion
	}
}
