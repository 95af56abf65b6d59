namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// Тип файла обмена.
	/// </summary>
	public enum RExchangeFileDirectionTypes
	{
		/// <summary>
		/// Прием.
		/// </summary>
		Receive,

		/// <summary>
		/// Передача.
		/// </summary>
		Send
	}
}
