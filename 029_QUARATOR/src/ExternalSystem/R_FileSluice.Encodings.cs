namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// Text encoding of sluice files, stored by explicit numeric value.
	/// </summary>
	public enum RFileSluiceEncodings
	{
		#region Members

		/// <summary>
		/// Кодировка Windows
		/// </summary>
		Windows = 0x00,

		/// <summary>
		/// Кодировка Dos
		/// </summary>
		Dos = 0x01,

		/// <summary>
		/// Кодировка UTF16
		/// </summary>
		UTF16 = 0x02,

		/// <summary>
		/// Кодировка UTF8
		/// </summary>
		UTF8 = 0x03

		#endregion
	}
}
