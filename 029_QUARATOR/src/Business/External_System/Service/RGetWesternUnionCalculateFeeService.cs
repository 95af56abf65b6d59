namespace QUARATOR.Business.External_System.Service
{
	using QUARATOR.Business.Address;
	using QUARATOR.Business.BankTopology;
	using QUARATOR.Business.Money;
	using QUARATOR.Common;
	using QUARATOR.External_System;

	/// <summary>
	/// Reads the fee variants of a remittance of the amount to the destination country, paid out in
	/// the currency given.
	/// </summary>
	[RReadCollection("WU_ONLINE.Send_CalculateTariffCRS", AutoAddErrorParam = false)]
	class RGetWesternUnionCalculateFeeService : RCollectionServiceAdapter
	{
		private readonly IUser user;
		private readonly RPointOfService sender;
		private readonly RPopulationAggregateStructure receiverAddress;
		private readonly RPointOfService receiver;
		private readonly ISum amount;
		private readonly ICurrency payCurrency;

		public RGetWesternUnionCalculateFeeService(IUser user, RPointOfService sender, RPopulationAggregateStructure receiverAddress,
			RPointOfService receiver, ISum amount, ICurrency payCurrency)
		{
			this.user = user;
			this.sender = sender;
			this.receiverAddress = receiverAddress;
			this.receiver = receiver;
			this.amount = amount;
			this.payCurrency = payCurrency;
		}

		[RServiceProperty("p_nEMID")]
		private decimal? EMID
		{
			get { return user == null ? (decimal?)null : user.ID; }
		}

		[RServiceProperty("p_nSourcePoint")]
		private decimal? SourcePoint
		{
			get { return sender == null ? (decimal?)null : sender.ID; }
		}

		[RServiceProperty("p_nDestinationCountryID")]
		private decimal? DestinationCountryID
		{
			get { return receiverAddress == null || receiverAddress.Country == null ? null : receiverAddress.Country.RefValue; }
		}

		[RServiceProperty("p_sDestinationPointCode")]
		private string DestinationPointCode
		{
			get { return receiver == null ? string.Empty : receiver.Code; }
		}

		[RServiceProperty("p_nAmount")]
		private decimal? Amount
		{
			// In minimal units of its currency, as the other fee queries send it.
			get { return amount == null ? null : (decimal?)amount.AmountInMinimalUnit; }
		}

		[RServiceProperty("p_nAmountCurrency")]
		private decimal? AmountCurrency
		{
			get { return amount == null || amount.Currency == null ? (decimal?)null : amount.Currency.ID; }
		}

		[RServiceProperty("p_nPayCurrency")]
		private decimal? PayCurrencyID
		{
			get { return payCurrency == null ? (decimal?)null : payCurrency.ID; }
		}
	}
}
