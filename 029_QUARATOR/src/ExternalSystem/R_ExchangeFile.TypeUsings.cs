using System;
namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// Использование типа файла.
	/// </summary>
	[Flags]
	public enum RExchangeFileTypeUsings
	{
		/// <summary>
		/// Не используется.
		/// </summary>
		NoBits = 0x00,

		/// <summary>
		/// Использование при выгрузке файла.
		/// </summary>
		UseOnSend = 0x01,

		/// <summary>
		/// Использование при загрузке файла.
		/// </summary>
		UseOnReceive = 0x02
	}
}
