using System;
using QUARATOR.ViewModel.Core;
namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// Тип приложения.
	/// </summary>
	public enum RExchangeFileTypeApplicattions
	{
		/// <summary>
		/// Клиринговое приложение.
		/// </summary>
		[DisplayString( "Клиринговый" )]
		Clearing = 0x00,

		/// <summary>
		/// Авторизационное приложение.
		/// </summary>
		[DisplayString( "Авторизационный" )]
		Authorisation = 0x01,

		/// <summary>
		/// Внутрибанковское приложение.
		/// </summary>
		[DisplayString( "Внутрибанковский" )]
		Intrabank = 0x02,

		/// <summary>
		/// Персонализационное приложение.
		/// </summary>
		[DisplayString( "Персонализационный" )]
		Personalization = 0x03,

		/// <summary>
		/// Конвертируемое приложение.
		/// </summary>
		[DisplayString( "Конвертируемый" )]
		Converter = 0x04,
		/// <summary>
		/// Transit and reverse-receiver applications; their codes are not in the code.
		/// </summary>
		Transit = -25001,
		ReverseReceiver = -25002
	}
}
