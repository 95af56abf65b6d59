using System;

namespace QUARATOR.Core
{
	/// <summary>
	/// Признаки пункта меню
	/// </summary>
	[Flags]
	public enum RMenuItemFlags
	{
		NoBits = 0,
		/// <summary>Запуск пункта требует подтверждения</summary>
		ConfirmStart = 1
	}
}
