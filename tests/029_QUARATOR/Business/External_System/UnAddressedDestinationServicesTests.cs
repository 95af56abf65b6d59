/*
 * Checks the parameter values that destination-selection services send to their queries, read back
 * through the adapter after binding.
 */
using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.External_System.Service;
using QUARATOR.Business.Money;
using QUARATOR.Common;
using QUARATOR.External_System;

namespace QUARATOR.Tests.Business.External_System
{
	/// <summary>
	/// What the remittance destination selection sends to the provider's queries: the address
	/// levels of an unaddressed destination (Unistream by the names chosen so far, Contact by the
	/// country and level alone), and the dual-currency lists, which read the remittance's context
	/// when they are bound, not when they are built.
	/// </summary>
	[TestFixture]
	public class UnAddressedDestinationServicesTests
	{
		/// <summary>
		/// A settable context, so the test can change the destination and currency after the
		/// services are built.
		/// </summary>
		private class Context : IDualCurrencyRemittanceInputDataContext
		{
			public RPointOfService DestinationPoint { get; set; }
			public ICurrency SendCurrency { get; set; }
			public RPointOfService SourcePoint { get; set; }
			public RPopulationAggregateStructure DestinationPopulationAggregate { get; set; }
		}

		/// <summary>
		/// GetAdapterPropertys binds the current values into Parameters before the named one is
		/// read. Binding on every read is what lets later context changes show up.
		/// </summary>
		private static object Sent(RServiceAdapter adapter, string name)
		{
			adapter.GetAdapterPropertys(null);
			return adapter.Parameters.Cast<RLinkPropertyParam>().Single(p => p._Param.Name == name)._Param.Value;
		}

		private static RProviderAnaliticalIndicationValue Country(decimal code)
		{
			// A new analytical value whose RefValue carries the country code that the services
			// send as p_CNTR.
			return new RProviderAnaliticalIndicationValue { New = true, RefValue = code };
		}

		[Test]
		public void UnistreamSendsTheChosenLevelsByNameAndContactOnlyTheCountry()
		{
			var region = new RPopulationAggregate { Name = "Московская" };
			var unistream = new RGetUnistreamUnAddressedCountryPointsService("Unistream");
			// The city level is sent as 3 in p_RET_LEVEL. The region is sent by its name, and the
			// unset area as an empty string.
			unistream.SetParameters(Country(643), region, null, null, RPopulationAggregateCollection.ResultAddressTypes.City);

			Assert.AreEqual(643m, Sent(unistream, "p_CNTR"));
			Assert.AreEqual(3m, Sent(unistream, "p_RET_LEVEL"));
			Assert.AreEqual("Unistream", Sent(unistream, "p_SYSN"));
			Assert.AreEqual("Московская", Sent(unistream, "p_RGNM"));
			Assert.AreEqual(string.Empty, Sent(unistream, "p_AREA"));

			var contact = new RGetContactUnAddressedCountryPointsService("Contact");
			contact.SetParameters(Country(643), region, null, null, RPopulationAggregateCollection.ResultAddressTypes.City);

			Assert.AreEqual(643m, Sent(contact, "p_CNTR"));
			// The second service gets the same region but sends an empty p_RGNM.
			Assert.AreEqual(string.Empty, Sent(contact, "p_RGNM"));
		}

		[Test]
		public void CurrencyListsReadTheContextWhenBound()
		{
			var context = new Context();
			var send = new RGetLeaderSendCurrenciesService(context);
			var pay = new RGetWesternUnionPayCurrenciesService(context);

			// Before the context has a destination, the country parameter is null rather than an
			// error.
			Assert.IsNull(Sent(send, "p_nDestinationCountryID"));

			context.DestinationPopulationAggregate = new RPopulationAggregateStructure { Country = Country(860) };
			context.SendCurrency = new RCurrency { New = true, ID = 840 };

			Assert.AreEqual(860m, Sent(send, "p_nDestinationCountryID"));
			Assert.AreEqual(840m, Sent(pay, "p_nSendCurrency"));
			// The send-currency list has no p_nSendCurrency parameter at all; only the
			// pay-currency list takes one.
			Assert.IsFalse(send.Parameters.Cast<RLinkPropertyParam>().Any(p => p._Param.Name == "p_nSendCurrency"));
		}
	}
}
