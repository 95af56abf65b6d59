using System;

namespace QUARATOR.Business.Address.KLADR
{
	/// <summary>
	/// Общий интерфейс адресного классификатора
	/// </summary>
	public interface IAddressDictionaryRecord
	{
		/// <summary>
		/// Регион
		/// </summary>
		IAddressField Region { get; }
		/// <summary>
		/// Район
		/// </summary>
		IAddressField Area { get; }
		/// <summary>
		/// Город
		/// </summary>
		IAddressField City { get; }
		/// <summary>
		/// Сельский округ
		/// </summary>
		IAddressField PopulationAggregate { get; }
		/// <summary>
		/// Населенный пункт
		/// </summary>
		IAddressField Plan { get; }
		/// <summary>
		/// Улица
		/// </summary>
		IAddressField Street { get; }
		/// <summary>
		/// Код
		/// </summary>
		String Code { get; }
	}
}
