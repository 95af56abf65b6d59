using System;

namespace QUARATOR.Business.Address
{
	/// <summary>
	/// This is a bit mask. AllBits sets all 32 bits, so it also covers bits that have no name yet.
	/// </summary>
	[Flags]
	internal enum RContactInfoTypeMethodFlags : uint
	{
		/// <summary>
		/// Нет
		/// </summary>
		NoBits = 0x00,
		/// <summary>
		/// Обязательно
		/// </summary>
		Required = 0x01,
		/// <summary>
		/// Для оповещения
		/// </summary>
		ForNotification = 0x02,
		/// <summary>
		/// Все
		/// </summary>
		AllBits = 0xffffffff
	}
}
