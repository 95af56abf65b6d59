namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// Режим добавления символов для изменения длины поля сообщения
	/// </summary>
	public enum RExchangeFilePaddingCharModes
	{
		#region Members

		/// <summary>
		/// Добавление слева
		/// </summary>
		Left = 0,

		/// <summary>
		/// Добавление справа
		/// </summary>
		Right,

		/// <summary>
		/// Отрезание слева
		/// </summary>
		ClipLeft,

		/// <summary>
		/// Отрезание справа. Идет по умолчанию
		/// </summary>
		ClipRight

		#endregion
	}
}
