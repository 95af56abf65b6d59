namespace QUARATOR.Business.External_System.Service
{
	using QUARATOR.Business.Address;
	using QUARATOR.Business.BankTopology;
	using QUARATOR.Business.Core;
	using QUARATOR.Business.Money;
	using QUARATOR.Common;
	using QUARATOR.External_System;

	/// <summary>
	/// Fee calculation of a Western Union remittance. Its topology has a single point per country,
	/// so the fee depends on the destination country alone.
	/// </summary>
	public class WesternUnionGetCalculateFeeSumm : IDualCurrencyRemittanceGetCalculateFeeSumm
	{
		private readonly bool paySummIsBase;

		/// <param name="paySummIsBase">The amount given is the sum to pay out, not the sum sent.</param>
		public WesternUnionGetCalculateFeeSumm(bool paySummIsBase)
		{
			this.paySummIsBase = paySummIsBase;
		}

		#region IDualCurrencyRemittanceGetCalculateFeeSumm Members

		/// <summary>
		/// The init call passes the inputs, then the fetch reads the fee rows on the same
		/// connection.
		/// </summary>
		public RDualCurrencyRemittanceCalculateFeeSummCollection GetSumm(IRSaveProvider pConnection, IUser User, ICountry SenderCountry, RPointOfService Sender, RPopulationAggregateStructure ReceiverAddress, RPointOfService Receiver, ISum SendAmount, ICurrency PayCurrency)
		{
			var initService = new RGetWesternUnionCalculateFeeInitService(User, Sender, ReceiverAddress, Receiver, SendAmount, PayCurrency, paySummIsBase);
			initService.Execute(pConnection);

			RDualCurrencyRemittanceCalculateFeeSummCollection summs = new RDualCurrencyRemittanceCalculateFeeSummCollection();
			summs.Adapter = new RGetWesternUnionCalculateFeeFetchService();
			summs.Load(pConnection);
			return summs;
		}

		/// <summary>
		/// A fee is known once the destination country and its point are chosen.
		/// </summary>
		public bool CanCalculate(RPopulationAggregateStructure ReceiverAddress, RPointOfService ReceiverPoint)
		{
			return ReceiverAddress != null && ReceiverAddress.Country != null && ReceiverPoint != null;
		}

		/// <summary>
		/// The fee is recalculated when the destination country changes.
		/// </summary>
		public bool NeedCalculate(RPopulationAggregateStructure LastReceiverAddress, RPopulationAggregateStructure ReceiverAddress)
		{
			if (LastReceiverAddress == null || LastReceiverAddress.Country == null || ReceiverAddress == null || ReceiverAddress.Country == null)
				return true;
			return LastReceiverAddress.Country.Value != ReceiverAddress.Country.Value;
		}

		#endregion
	}

	/// <summary>
	/// Passes the inputs of the Western Union fee calculation.
	/// </summary>
	[RServiceName("WESTERNUNION_ONLINE.Send_CalculateTariffInit", AutoAddErrorParam = true)]
	class RGetWesternUnionCalculateFeeInitService : RExecServiceAdapter
	{
		public RGetWesternUnionCalculateFeeInitService(IUser user, RPointOfService sender, RPopulationAggregateStructure destinationPopulationAggregate, RPointOfService destination, ISum amount, ICurrency payCurrency, bool paySummIsBase)
		{
			User = user;
			Sender = sender;
			DestinationPopulationAggregate = destinationPopulationAggregate;
			Destination = destination;
			Amount = amount;
			PayCurrency = payCurrency;
			PaySummIsBase = paySummIsBase;
		}

		[RNonServiceProperty]
		public IUser User { get; set; }

		[RNonServiceProperty]
		public RPointOfService Sender { get; set; }

		[RNonServiceProperty]
		public RPopulationAggregateStructure DestinationPopulationAggregate { get; set; }

		[RNonServiceProperty]
		public RPointOfService Destination { get; set; }

		[RNonServiceProperty]
		public ISum Amount { get; set; }

		[RNonServiceProperty]
		public ICurrency PayCurrency { get; set; }

		[RNonServiceProperty]
		public bool PaySummIsBase { get; set; }

		[RServiceProperty("p_nEMID")]
		private decimal? EMID
		{
			get { return User == null ? (decimal?)null : User.ID; }
		}

		[RServiceProperty("p_nSourcePoint")]
		private decimal? SourcePoint
		{
			get { return Sender == null ? (decimal?)null : Sender.ID; }
		}

		[RServiceProperty("p_nDestinationCountryID")]
		private decimal? DestinationCountryID
		{
			get
			{
				if (DestinationPopulationAggregate == null || DestinationPopulationAggregate.Country == null)
					return null;
				return DestinationPopulationAggregate.Country.RefValue;
			}
		}

		[RServiceProperty("p_sDestinationPointCode")]
		private string DestinationPointCode
		{
			get { return Destination == null ? string.Empty : Destination.Code; }
		}

		[RServiceProperty("p_nAmount")]
		private decimal? nAmount
		{
			get { return Amount == null ? (decimal?)null : Amount.AmountInMinimalUnit; }
		}

		[RServiceProperty("p_nAmountCurrency")]
		private decimal? nAmountCurrency
		{
			get { return Amount == null || Amount.Currency == null ? (decimal?)null : Amount.Currency.ID; }
		}

		[RServiceProperty("p_nPayCurrency")]
		private decimal? nPayCurrency
		{
			get { return PayCurrency == null ? (decimal?)null : PayCurrency.ID; }
		}

		[RServiceProperty("p_nPaySummIsBase")]
		private decimal nPaySummIsBase
		{
			get { return PaySummIsBase ? 1 : 0; }
		}
	}

	/// <summary>
	/// Reads the fee rows prepared by the init call on the same connection.
	/// </summary>
	[RReadCollection("WESTERNUNION_ONLINE.Send_CalculateTariffFetch", AutoAddErrorParam = false)]
	class RGetWesternUnionCalculateFeeFetchService : RCollectionServiceAdapter
	{
	}
}
