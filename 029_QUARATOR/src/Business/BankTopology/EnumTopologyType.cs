namespace QUARATOR.Business.BankTopology
{
	/// <summary>
	/// Тип топологии
	/// </summary>
	public enum EnumTopologyType
	{
		Undefined = -1,

		/// <summary>
		/// Сеть участников
		/// </summary>
		ParticipantNetwork = 1,

		/// <summary>
		/// Сеть расчетных агентов
		/// </summary>
		ProviderNetwork = 2,

		/// <summary>
		/// Собственная сеть расчетного агента
		/// </summary>
		ProviderOwnNetwork = 3
	}
}
