/*
 * Computes fee amounts for a dual-currency remittance in two database steps: an init call that
 * receives the user, sending point, destination address, receiving point, amount and currency,
 * then a fetch that reads the resulting rows into a collection. Both steps run on the connection
 * passed in, and the init runs first because the fetch adapter sends no parameters of its own. The
 * two checks decide whether a fee can be computed for a receiver at all and whether a change of
 * destination calls for computing it again.
 */
namespace QUARATOR.Business.External_System.Service
{
	using QUARATOR.Business.Address;
	using QUARATOR.Business.BankTopology;
	using QUARATOR.Business.Core;
	using QUARATOR.Business.Money;
	using QUARATOR.Common;
	using QUARATOR.External_System;
	using QUARATOR.External_System.Service;

	/// <summary>
	/// Сервис расчета комсиссии для двойной валюты
	/// </summary>
	public class LeaderGetCalculateFeeSumm : IDualCurrencyRemittanceGetCalculateFeeSumm
	{
		/// <summary>
		/// Replaced by a new instance on every GetSumm call.
		/// </summary>
		private RGetLeaderCalculateFeeInitService initService;

		#region IDualCurrencyRemittanceGetCalculateFeeSumm Members

		RDualCurrencyRemittanceCalculateFeeSummCollection IDualCurrencyRemittanceGetCalculateFeeSumm.GetSumm(IRSaveProvider pConnection, IUser User, ICountry SenderCountry, RPointOfService Sender, RPopulationAggregateStructure ReceiverAddress, RPointOfService Receiver, ISum SendAmount, ICurrency PayCurrency)
		{
			initService = new RGetLeaderCalculateFeeInitService(User, Sender, ReceiverAddress, SendAmount, PayCurrency, Receiver);
			initService.Execute(pConnection);

			RDualCurrencyRemittanceCalculateFeeSummCollection summs = new RDualCurrencyRemittanceCalculateFeeSummCollection();
			// The fetch adapter has no inputs; Load runs it on the same connection the init call
			// just used.
			summs.Adapter = new RGetLeaderCalculateFeeFetchService();
			summs.Load(pConnection);
			return summs;
		}

		public bool CanCalculate(RPopulationAggregateStructure ReceiverAddress, RPointOfService Receiver)
		{
			// && binds tighter than ||, so this is true either for an unaddressed transfer whose
			// point has a non-empty name, or for an addressed one with a receiver chosen; e.g.
			// IsUnAddressed false and Receiver null gives false.
			return (ReceiverAddress.Point != null && !string.IsNullOrEmpty(ReceiverAddress.Point.Name) && ReceiverAddress.IsUnAddressed)
				|| !ReceiverAddress.IsUnAddressed && Receiver != null;
		}

		public bool NeedCalculate(RPopulationAggregateStructure LastReceiverAddress, RPopulationAggregateStructure ReceiverAddress)
		{
			// Any missing country or point on either side forces a recalculation, so the first
			// call, with no previous address, returns true.
			if (LastReceiverAddress == null || LastReceiverAddress.Country == null || ReceiverAddress == null || ReceiverAddress.Country == null ||
				LastReceiverAddress.Point == null || ReceiverAddress.Point == null)
				return true;
			// Otherwise only a change of country value or point name counts: same country and same
			// city name gives false, a different city name gives true.
			return LastReceiverAddress.Country.Value != ReceiverAddress.Country.Value ||
				LastReceiverAddress.Point.Name != ReceiverAddress.Point.Name;
		}

		#endregion
	}
}
