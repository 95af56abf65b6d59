namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// Layout of sluice files, from delimited or fixed text to pseudographic tables and XML.
	/// </summary>
	public enum RFileSluiceFileFormats
	{
		#region Members

		/// <summary>
		/// Текстовый с разделителем
		/// </summary>
		TextWithSeparator = 0x00,

		/// <summary>
		/// Текстовый без разделителя
		/// </summary>
		TextWithOutSeparator = 0x01,

		/// <summary>
		/// Псевдографическая таблица
		/// </summary>
		PseudographicTable = 0x02,

		/// <summary>
		/// XML документ
		/// </summary>
		XML = 0x03

		#endregion
	}
}
