using NUnit.Framework;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.External_System.Service;
using QUARATOR.External_System;

namespace QUARATOR.Tests.Business.ExternalSystem
{
	/// <summary>
	/// When the remittance screen may ask the provider that pays out at one point of a country for
	/// the fees, and when it must ask again.
	/// </summary>
	[TestFixture]
	public class WesternUnionGetCalculateFeeSummTests
	{
		private static RPopulationAggregateStructure Destination(string country, string city)
		{
			RPopulationAggregateStructure destination = new RPopulationAggregateStructure { IsUnAddressed = true };
			if (country != null)
				destination.Country = new RProviderAnaliticalIndicationValue { New = true, Value = country };
			destination.Point.Name = city;
			return destination;
		}

		[Test]
		public void FeeIsAskedForOnceTheCountryIsChosenAndThePointWhenItIsNeeded()
		{
			IDualCurrencyRemittanceGetCalculateFeeSumm byCountry = new WesternUnionGetCalculateFeeSumm(false);
			IDualCurrencyRemittanceGetCalculateFeeSumm byPoint = new WesternUnionGetCalculateFeeSumm(true);

			Assert.IsTrue(byCountry.CanCalculate(Destination("TR", null), null));
			Assert.IsFalse(byCountry.CanCalculate(Destination(null, "Анкара"), null));
			Assert.IsFalse(byCountry.CanCalculate(null, null));
			Assert.IsFalse(byPoint.CanCalculate(Destination("TR", null), null));
			Assert.IsTrue(byPoint.CanCalculate(Destination("TR", null), new RPointOfService { New = true }));
		}

		[Test]
		public void FeeIsAskedForAgainOnlyForAnotherCountry()
		{
			IDualCurrencyRemittanceGetCalculateFeeSumm fee = new WesternUnionGetCalculateFeeSumm(false);

			Assert.IsFalse(fee.NeedCalculate(Destination("TR", "Анкара"), Destination("TR", "Измир")));
			Assert.IsTrue(fee.NeedCalculate(Destination("TR", "Анкара"), Destination("GE", "Анкара")));
			Assert.IsTrue(fee.NeedCalculate(null, Destination("TR", "Анкара")));
			Assert.IsTrue(fee.NeedCalculate(Destination(null, "Анкара"), Destination("TR", "Анкара")));
		}
	}
}
