using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Legal
{
	/// <summary>
	/// Признак принадлежности к категории.
	/// </summary>
	public enum RLegalCategories
	{
		[DisplayString("Нефинансовая организация")]
		NO_FIN=1,
		[DisplayString("Финансовый институт")]
		FIN = 3,
		[DisplayString("Индивидуальное частное предприятие")]
		IND = 0,
		[DisplayString("Платежные системы")]
		PS = 2

	}

	/// <summary>
	/// Типы индивидуальных предпринимателей 
	/// </summary>
	public enum RLegalIndTypes
	{
		[DisplayString("Адвокат, учредивший адвокатский кабинет")]
		LAWYERS_LAW_OFFICE = 0x800,
		[DisplayString("Индивидуальный предприниматель")]
		INDIVIDUAL_ENTREPRENEUR= 0x100,
		[DisplayString("Нотариус, занимающийся частной практикой")]
		NOTARY_PPRIVATE_PRACTICE=0x1000,
		[DisplayString("Упр. товарищ инвестиционного товарищества")]
		MANAGING_INVESTMENT_PARTNERSHIP=0x4000

	}

	/// <summary>
	/// Состояния карточки объекта "Юридическое лицо".
	/// </summary>
	public enum RLegalPersonStates
	{
		/// <summary>
		/// Negative and zero states sit below the lifecycle states Activ, Close and Negative.
		/// </summary>
		UserDefined = -1,

		Created = 0,

		/// <summary>
		/// Действ.
		/// </summary>
		Activ = 1,

		/// <summary>
		/// Закрыт.
		/// </summary>
		Close = 2,

		/// <summary>
		/// Отриц.
		/// </summary>
		Negative = 3
	}
}
