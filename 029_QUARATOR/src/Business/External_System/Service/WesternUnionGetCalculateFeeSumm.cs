namespace QUARATOR.Business.External_System.Service
{
	using QUARATOR.Business.Address;
	using QUARATOR.Business.BankTopology;
	using QUARATOR.Business.Money;
	using QUARATOR.Common;
	using QUARATOR.External_System;

	/// <summary>
	/// Fee calculation of the provider that pays out at the one point of the destination country:
	/// the fees depend on the country, not on the city.
	/// </summary>
	public class WesternUnionGetCalculateFeeSumm : IDualCurrencyRemittanceGetCalculateFeeSumm
	{
		private readonly bool needReceiverPoint;

		/// <param name="needReceiverPoint">Whether a fee is worked out only once the payout point is chosen.</param>
		public WesternUnionGetCalculateFeeSumm(bool needReceiverPoint)
		{
			this.needReceiverPoint = needReceiverPoint;
		}

		#region IDualCurrencyRemittanceGetCalculateFeeSumm Members

		public RDualCurrencyRemittanceCalculateFeeSummCollection GetSumm(IRSaveProvider pConnection, IUser User, ICountry SenderCountry, RPointOfService Sender, RPopulationAggregateStructure ReceiverAddress, RPointOfService Receiver, ISum SendAmount, ICurrency PayCurrency)
		{
			RDualCurrencyRemittanceCalculateFeeSummCollection summs = new RDualCurrencyRemittanceCalculateFeeSummCollection();
			summs.Adapter = new RGetWesternUnionCalculateFeeService(User, Sender, ReceiverAddress, Receiver, SendAmount, PayCurrency);
			summs.Load(pConnection);
			return summs;
		}

		public bool CanCalculate(RPopulationAggregateStructure ReceiverAddress, RPointOfService Receiver)
		{
			return ReceiverAddress != null && ReceiverAddress.Country != null && (!needReceiverPoint || Receiver != null);
		}

		public bool NeedCalculate(RPopulationAggregateStructure LastReceiverAddress, RPopulationAggregateStructure ReceiverAddress)
		{
			if (LastReceiverAddress == null || LastReceiverAddress.Country == null || ReceiverAddress == null || ReceiverAddress.Country == null)
				return true;
			return LastReceiverAddress.Country.Value != ReceiverAddress.Country.Value;
		}

		#endregion
	}
}
