using System;

namespace QUARATOR.Business.Legal
{
	/// <summary>
	/// Способы исп. деят. неркзиденстом, в стране офшорной зоны
	/// </summary>
	[Flags]
	public enum JuridicalPersonActivityWay : int
	{
		/// <summary>
		/// Zero means no bits set. It is hidden from lists but still valid as the value of an empty
		/// selection.
		/// </summary>
		[QUARATOR.ViewModel.Core.NoDisplayAttribute]  // признак для исключения данного значения из элементов связанных с данным перечислением (например элементов выподающего списка)
		NO_BITS                                  = 0,

		/// <summary>
		/// Участник платёжной системы
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Участник платёжной системы")]
		PAYMENT_SYSTEM_MEMBER					= 0x1,


		/// <summary>
		/// Мерчант в рамках платёжной системы
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Мерчант в рамках платёжной системы")]
		MERCHANT_IN_PAYMENT_SYSTEM				= 0x2,
		
		/// <summary>
		/// Процессор
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Процессор")]
		PROCESSOR								= 0x4,
		
		/// <summary>
		/// Получатель коммунальных платежей
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Получатель коммунальных платежей ")]
		RECIPIENT_UTILITY_BILLS					= 0x8,


		/// <summary>
		/// Корреспондентские отношения
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Корреспондентские отношения")]
		CORRESPONDENT_BANK						= 0x10,

		/// <summary>
		/// Клиентская организация (зарплатная схема)
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Клиентская организация (зарплатная схема)")]
		CLIENT_ORGANIZATION						= 0x20,

		/// <summary>
		/// Расчетный агент (обслуживаемый банк )
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Расчетный агент (обслуживаемый банк )")]
		CALCULATION_AGENT						= 0x40,
		
		/// <summary>
		/// Расчетно-кассовое обслуживание
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Расчетно-кассовое обслуживание")]
		CASH_SERVICES							= 0x80,
		
		/// <summary>
		/// Индивидуальное частное предприятие 
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Индивидуальное частное предприятие")]
		INDIVIDUAL_ENTREPRENEUR					= 0x100,

		/// <summary>
		/// Система денежных переводов
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Система денежных переводов")]
		MONEY_TRANSFER_SYSTEM					= 0x200,

		/// <summary>
		/// Покупка/продажа кредитов
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Покупка/продажа кредитов")]
		PURCHASE_OR_SALE_LOANS					= 0x400,



		#region НЕАКТУАЛЬНО (с 01.06.2012)
		/// <summary>
		/// Адвокат, учредивший адвокатский кабинет
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Адвокат, учредивший адвокатский кабинет")]
		LAWYERS_LAW_OFFICE						= 0x800,

		/// <summary>
		/// Нотариус, занимающийся частной практикой
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Нотариус, занимающийся частной практикой")]
		NOTARY_PPRIVATE_PRACTICE				= 0x1000,

		/// <summary>
		/// Страховая деятельность
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Страховая деятельность")]
		INSURANCE_COMPANY						= 0x2000,

		/// <summary>
		/// Просто Управляющий товарищ инвестиционного товарищества
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Упр. товарищ инвестиционного товарищества")]
		MANAGING_INVESTMENT_PARTNERSHIP			= 0x4000,
		#endregion

		/// <summary>
		/// Межбанковские кредиты 
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Межбанковские кредиты и конверсионные операции")]
		ВANK_COUNTERPARTY						= 0x8000,

		/// <summary>
		/// Участник в составе другого юридического лица
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Участник в составе другого юр. лица")]
		MEMBER									= 0x10000, 

		/// <summary>
		/// Контрагент по внутрибанковским операциям
		/// </summary>
		[QUARATOR.ViewModel.Core.DisplayStringAttribute("Контрагент по внутрибанковским операциям")]
		CONTRACTOR								= 0x20000 		

	}
}
