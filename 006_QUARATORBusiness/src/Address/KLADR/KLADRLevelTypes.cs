/*
 * Defines the numeric levels of the KLADR address hierarchy, from region down to house.
 */
using QUARATOR.Core.ValueObject;
using QUARATOR.Common;
using QUARATOR.Core.ValueObject.Search;
using QUARATOR.Common.Attributes;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Business.Address.KLADR
{
	#region Enums

	/// <summary>
	/// Values run 1 through 6 in the same order as the hierarchy, so a smaller number is always a
	/// higher level.
	/// </summary>
	public enum KLADRLevelTypes
	{
		/// <summary>Регион</summary>
		RegionType = 1,
		/// <summary>Район</summary>
		AreaType = 2,
		/// <summary>Населенный пункт</summary>
		CityType = 3,
		/// <summary>Внутригородская территория</summary>
		/// <summary>Подчиненный населенный пункт</summary>
		PopulationAggregateType = 4,
		/// <summary>Улица</summary>
		StreetType = 5,
		/// <summary>Дом</summary>
		HousesType = 6
	}

	#endregion
}
