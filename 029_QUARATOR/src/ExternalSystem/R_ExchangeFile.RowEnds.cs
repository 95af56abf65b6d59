namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// Окончание строки.
	/// </summary>
	public enum RExchangeFileRowEnds
	{
		/// <summary>
		/// 0D0Ah
		/// </summary>
		End0D0A = 0x00,

		/// <summary>
		/// 0Ah
		/// </summary>
		End0A = 0x01,

		/// <summary>
		/// Без окончания
		/// </summary>
		NoEnd = 0x02
	}
}
