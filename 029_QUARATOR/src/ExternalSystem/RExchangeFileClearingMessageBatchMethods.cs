using System;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// Методы пакетирования полей.
	/// </summary>
	[Flags]
	public enum RExchangeFileClearingMessageBatchMethods
	{
		/// <summary>
		/// Исключения пакетирования P093 поля.
		/// </summary>
		[DisplayString( "Исключение из пакетирования P093 поля" )]
		ExcludeP093 = 0x01,

		/// <summary>
		/// Исключение из входящих пакетов 1442
		/// </summary>
		[DisplayString( "Исключение из входящих пакетов 1442" )]
		Exclude1442 = 0x02,

		/// <summary>
		/// Исключение из входящих пакетов 1740
		/// </summary>
		[DisplayString( "Исключение из входящих пакетов 1740" )]
		Exclude1740 = 0x04,

		/// <summary>
		/// Не формировать ответов (1530/1532) на исходящие пакеты (1520/1522)
		/// </summary>
		[DisplayString( "Исключение формирования ответов (1530/1532) на исходящие пакеты (1520/1522)" )]
		Exclude1530 = 0x08,

		/// <summary>
		/// Исключение из пакетирования полей P093, P094, P050 и SRVI
		/// </summary>
		[DisplayString( "Исключение из пакетирования полей P093, P094, P050 и SRVI" )]
		ExcludeP093_P094_P050_SRVI = 0x10
	}
}
