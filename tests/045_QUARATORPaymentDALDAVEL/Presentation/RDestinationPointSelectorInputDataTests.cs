/*
 * Tests RDestinationPointSelectorInputData, which picks, by the provider system name passed in,
 * the working mode, address structure, topology look-ups, currency services and fee calculation
 * that the payout point choice uses. Each provider gets its own set of adapters, and settings a
 * provider does not use stay null. The name must match a known provider exactly, or the
 * constructor throws RGeneralException.
 */
using NUnit.Framework;
using QUARATOR.Business.BankTopology.Service;
using QUARATOR.Business.External_System.Service;
using QUARATOR.Common;
using QUARATOR.External_System;
using QUARATOR.Payment.DALDAVEL.Presentation;

namespace QUARATOR.Tests.Payment.Presentation
{
	/// <summary>
	/// The settings of the payout point choice that the remittance screens build for the provider
	/// of the chosen service: its working mode, the look-ups of its topology and its fee calculation.
	/// </summary>
	[TestFixture]
	public class RDestinationPointSelectorInputDataTests
	{
		private static RAnyService Service(string providerSystemName)
		{
			// Only the provider system name of the service is set, and each test passes the same
			// name as the first constructor argument.
			return new RAnyService { New = true, ProviderSysName = providerSystemName };
		}

		[Test]
		public void LeaderTakesThePaySumAsBaseAndNeedsNoRegionPoint()
		{
			RProviderAnaliticalIndicationValueCollection presetCurrencies = new RProviderAnaliticalIndicationValueCollection();
			// The longer constructor also takes preset currencies and an unaddressed preset, which
			// are kept as passed: the same collection object and the true flag.
			RDestinationPointSelectorInputData data = new RDestinationPointSelectorInputData("Leader", Service("Leader"), null,
				null, null, null, true, presetCurrencies, true);

			Assert.AreEqual(RDestinationPointSelectorInputData.AddressedWorkingModeTypes.AddressedAndUnAddressed, data.AddressedWorkingMode);
			// For the first provider the pay sum is the base of a dual-currency remittance, and
			// both currency lists come from that provider's own services.
			Assert.IsTrue(data.DualCurrencyRemittance.PaySummIsBase);
			Assert.IsInstanceOf<RGetLeaderSendCurrenciesService>(data.DualCurrencyRemittance.SendCurrenciesServiceAdapter);
			Assert.IsInstanceOf<RGetLeaderPayCurrenciesService>(data.DualCurrencyRemittance.PayCurrenciesServiceAdapter);
			Assert.IsInstanceOf<LeaderGetCalculateFeeSumm>(data.CalculateFeeSumm);
			// It has no single country point and no addressed point service, and unaddressed
			// payouts need no region point.
			Assert.IsNull(data.SingleCountryPointTopology);
			Assert.IsNull(data.AddressedAvailablePointsOfServiceAdapter);
			Assert.IsTrue(data.UnAddressedNoNeedRegionPoint);
			Assert.AreEqual("Leader", data.UnAddressedCountriesAdapter.ProviderSystemName);
			Assert.AreSame(presetCurrencies, data.PresetCurrencies);
			Assert.AreEqual(true, data.PresetIsUnAddressed);
		}

		[Test]
		public void WesternUnionPaysOutAtTheOnePointOfTheCountry()
		{
			RDestinationPointSelectorInputData data = new RDestinationPointSelectorInputData("WesternUnion", Service("WesternUnion"), null, false);

			Assert.AreEqual(RDestinationPointSelectorInputData.AddressedWorkingModeTypes.UnAddressed, data.AddressedWorkingMode);
			Assert.AreEqual(RDestinationPointSelectorInputData.AddressStructureTypes.FullAddress, data.AddressStructure);
			// The second provider works only unaddressed with a full address and pays out at one
			// point per country, and its pay sum is not the base.
			Assert.IsInstanceOf<RGetWesternUnionCountryPoint>(data.SingleCountryPointTopology);
			Assert.IsInstanceOf<WesternUnionGetCalculateFeeSumm>(data.CalculateFeeSumm);
			Assert.IsFalse(data.DualCurrencyRemittance.PaySummIsBase);
			// Country points come from a dedicated service, and no unaddressed available points
			// service is set.
			Assert.IsInstanceOf<RGetUnistreamUnAddressedCountryPointsService>(data.UnAddressedCountryPointsAdapter);
			Assert.IsNull(data.UnAddressedAvailablePointsOfServiceAdapter);
			Assert.IsFalse(data.UnAddressedNoNeedRegionPoint);
			// Changing the agent is blocked when the remittance is edited.
			Assert.IsTrue(data.BanForChangeAgentOnEdit);
		}

		[Test]
		public void ContactReadsTheCountryPointsThroughItsOwnQueryAndHasNoAddressedPoints()
		{
			RDestinationPointSelectorInputData data = new RDestinationPointSelectorInputData("Contact", Service("Contact"), null, true);

			// The third provider has its own country points query but reuses a countries service,
			// and sets no dual-currency remittance and no fee calculation.
			Assert.IsInstanceOf<RGetContactUnAddressedCountryPointsService>(data.UnAddressedCountryPointsAdapter);
			Assert.IsInstanceOf<RGetUnistreamUnAddressedCountriesService>(data.UnAddressedCountriesAdapter);
			Assert.IsNull(data.AddressedAvailablePointsOfServiceAdapter);
			Assert.IsNull(data.DualCurrencyRemittance);
			Assert.IsNull(data.CalculateFeeSumm);
			Assert.IsTrue(data.OnlyActual);
		}

		[Test]
		public void ProviderIsMatchedByItsExactName()
		{
			// A lower-case name fails, so the name match is case-sensitive and there is no
			// fallback for an unknown provider.
			Assert.Throws<RGeneralException>(() => new RDestinationPointSelectorInputData("leader", Service("leader"), null, false));
		}
	}
}
