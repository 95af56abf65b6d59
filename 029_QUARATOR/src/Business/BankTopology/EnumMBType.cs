namespace QUARATOR.Business.BankTopology
{
	/// <summary>
	/// Типы участников топологии.
	/// </summary>
	public enum EnumMBType : long
	{
		/// <summary>
		/// Запрашивающая сторона: внешняя система, владелец корня топологии
		/// </summary>
		requestor = (long)QUARATOR.Core.RObjectStandardTypes.ExternalSystem,

		/// <summary>
		/// Точка обслуживания. Its database type id is not given by the code; -1 matches no type.
		/// </summary>
		RequestSet = -1
	}
}
