namespace QUARATOR.Business.BankTopology
{
	/// <summary>
	/// Типы адресов точки обслуживания.
	/// Their database codes are not given by the code; the values match no address type.
	/// </summary>
	public enum EnumAddressTypes
	{
		/// <summary>
		/// Адрес, не прошедший сортировку
		/// </summary>
		UnsortedAddress = -1,

		/// <summary>
		/// Адрес у провайдера
		/// </summary>
		ProviderAddress = -2
	}
}
