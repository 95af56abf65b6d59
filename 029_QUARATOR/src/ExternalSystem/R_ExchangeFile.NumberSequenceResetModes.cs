using QUARATOR.ViewModel.Core;
namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// Numeric values follow no order: Cyclic1_999 is the zero default and Cyclic1_9 is 9. Stored
	/// values must keep their numbers, so add new modes with unused values instead of renumbering.
	/// For example, 4 always means the 1-99999999 cycle.
	/// </summary>
	public enum RExchangeFileNumberSequenceResetModes
	{
		#region Members
		
		/// <summary>
		/// Ежедневный сброс нумератора файлов
		/// </summary>
		[DisplayString( "Ежедневно" )]
		Daily = 1,
		
		/// <summary>
		/// Циклический сброс нумератора файлов в пределах 99
		/// </summary>
		[DisplayString( "Циклический 1-99" )]
		Cyclic1_99 = 2,
		
		/// <summary>
		/// Циклический сброс нумератора файлов в пределах 599
		/// </summary>
		[DisplayString( "Циклический 1-599" )]
		Cyclic1_599 = 3,
		
		/// <summary>
		/// Циклический сброс нумератора файлов в пределах 9
		/// </summary>
		[DisplayString( "Циклический 1-9" )]
		Cyclic1_9 = 9,

		/// <summary>
		/// Циклический сброс нумератора файлов в пределах 99999999
		/// </summary>
		[DisplayString( "Циклический 1-99999999" )]
		Cyclic1_99999999 = 4,
		
		/// <summary>
		/// Циклический сброс нумератора файлов в пределах 999
		/// </summary>
		[DisplayString( "Циклический 1-999" )]
		Cyclic1_999 = 0,

		/// <summary>
		/// Нумератор файлов не сбрасывается
		/// </summary>
		[DisplayString( "Никогда" )]
		Never = 5,

		/// <summary>
		/// Ежечасный сброс нумератора файлов
		/// </summary>
		[DisplayString( "Ежечасно" )]
		Hourly = 6,

		/// <summary>
		/// Еженедельный сброс нумератора файлов
		/// </summary>
		[DisplayString( "Еженедельно" )]
		Weekly = 7,

		/// <summary>
		/// Ежемесячный сброс нумератора файлов
		/// </summary>
		[DisplayString( "Ежемесячно" )]
		Monthly = 8,

		/// <summary>
		/// Постоянный сброс нумератора файлов
		/// </summary>
		[DisplayString( "Постоянно" )]
		Permanent = 10
		
		#endregion
	}
}
