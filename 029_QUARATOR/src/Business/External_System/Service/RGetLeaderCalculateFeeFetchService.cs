/*
 * Declares the read of the fee rows for the calculate-tariff step, sending no parameters and
 * adding no error parameter.
 */
namespace QUARATOR.Business.External_System.Service
{
	using QUARATOR.Business.Core;
	using QUARATOR.Common;

	[RReadCollection("LEADER_ONLINE.Send_CalculateTariffFetch", AutoAddErrorParam = false)]
   	class RGetLeaderCalculateFeeFetchService : RCollectionServiceAdapter
	{
	}
}
