namespace QUARATOR.ExternalSystem
{
	/// <summary>
	/// Kind of counterparty an exchange file type belongs to. Unknown is first, so it is the zero
	/// default.
	/// </summary>
	public enum RExchangeFileTypeContragentType
	{
		/// <summary>
		/// Неизвестный
		/// </summary>
		Unknown,

		/// <summary>
		/// Участник ПС
		/// </summary>
		PaymentSystemMember,

		/// <summary>
		/// Внешние системы
		/// </summary>
		ExternalSystem,

		/// <summary>
		/// Юр. лицо
		/// </summary>
		LegalPerson,

		/// <summary>
		/// Множество клиентских организаций
		/// </summary>
		ClientOrganization,

		/// <summary>
		/// Расчетный банк данного участника ПС и направления
		/// </summary>
		SettlementBank,
		/// <summary>
		/// Corporate bank and file system counterparties; their codes are not in the code.
		/// </summary>
		CorporateBank = -25003,
		FileSystem = -25004
	}
}
