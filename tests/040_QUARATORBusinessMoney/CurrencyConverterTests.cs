/*
 * Checks that assigning a destination sum to the converter takes that sum's currency as the
 * destination currency and leaves the source sum the same instance.
 */
using NUnit.Framework;
using QUARATOR.Business.Money;

namespace QUARATOR.Tests.Business.Money
{
	[TestFixture]
	public class CurrencyConverterTests
	{
		[Test]
		public void SettingTheDestinationSumSetsTheTargetCurrencyAndKeepsTheSource()
		{
			var rub = new RCurrency { New = true, ID = 643m, CRCF = 0.01m };
			var usd = new RCurrency { New = true, ID = 840m, CRCF = 0.01m };
			var eur = new RCurrency { New = true, ID = 978m, CRCF = 0.01m };
			var source = new RSum(rub, 10000m);
			var converter = new CurrencyConverter(source, usd);

			// The euro replaces the dollar given at construction.
			converter.DestinationSum = new RSum(eur, 0m);

			Assert.AreSame(source, converter.SourceSum);
			Assert.AreSame(eur, converter.DestinationCurrency);
		}
	}
}
