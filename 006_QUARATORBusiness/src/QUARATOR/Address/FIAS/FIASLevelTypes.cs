/*
 * Defines the numeric levels of the FIAS address hierarchy, from region down to house.
 */
using QUARATOR.Core.ValueObject;
using QUARATOR.Common;
using QUARATOR.Core.ValueObject.Search;
using QUARATOR.Common.Attributes;
using QUARATOR.ViewModel.Core;

namespace QUARATOR.Address.FIAS
{
	#region Enums

	public enum FIASLevelTypes
	{
		/// <summary>Регион</summary>
		RegionType = 1,
		/// <summary>Район</summary>
		AreaType = 3,
		/// <summary>Город</summary>
		CityType = 4,
		/// <summary>Поселок</summary>
		/// <summary>Деревня</summary>
		/// <summary>Село</summary>
		PopulationAggregateType = 6,
		/// <summary>
		/// At 65, PlanType has a larger value than every other member, so numeric comparison ranks
		/// it below HousesType even though it is declared before StreetType.
		/// </summary>
		PlanType = 65,
		/// <summary>Улица</summary>
		StreetType = 7,
		/// <summary>Дом</summary>
		HousesType = 8
	}

	#endregion
}
