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
		ProviderOwnNetwork = 3,
		// The topology of an external system in which a point of service is looked up first; a placeholder
		// for the database's key
		External = -22901
	}
}
