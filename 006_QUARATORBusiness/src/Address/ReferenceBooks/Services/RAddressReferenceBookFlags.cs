using System;

namespace QUARATOR.Business.Address.ReferenceBooks.Services
{
	/// <summary>
	/// The two point-of-service bits are separate flags, so both can be set together. AllBits
	/// matches any combination.
	/// </summary>
	[Flags]
	internal enum RAddressReferenceBookFlags : uint
	{
		/// <summary>
		/// Нет
		/// </summary>
		NoBits = 0x00,
		/// <summary>
		/// Точка обслуживания, предназначенная для приема платежей
		/// </summary>
		PointOfServiceTargetingRemittance = 0x01,
		/// <summary>
		/// Точка обслуживания, непредназначенная для приема платежей
		/// </summary>
		PointOfServiceNotTargetingRemittance = 0x02,
		/// <summary>
		/// Все
		/// </summary>
		AllBits = 0xffffffff
	}
}
