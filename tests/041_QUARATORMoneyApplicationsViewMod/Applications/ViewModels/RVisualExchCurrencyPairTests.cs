using NUnit.Framework;
using QUARATOR.Business.Money;
using QUARATOR.Money.Applications.ViewModels;

namespace QUARATOR.Tests.Money.Applications.ViewModels
{
	/// <summary>
	/// A row of the exchange rate group's currency pairs: a row added empty shows no currencies
	/// until a pair is chosen, and choosing a pair takes its currencies and its unit count.
	/// </summary>
	[TestFixture]
	public class RVisualExchCurrencyPairTests
	{
		private static RCurrency Currency(decimal id, string shortName, string name)
		{
			return new RCurrency { New = true, ID = id, ShortName = shortName, Name = name };
		}

		private static RCurrencyPair Pair(RCurrency baseCurrency, RCurrency secondCurrency, decimal count)
		{
			return new RCurrencyPair { New = true, BaseCurrency = baseCurrency, SecondCurrency = secondCurrency, CountOfIdSecondCurrency = count };
		}

		[Test]
		public void ChosenPairGivesTheRowItsCurrenciesAndAPairWithNoUnitCountIsTakenForOne()
		{
			var row = new RVisualExchCurrencyPair(new RExchangeRateCurrencyPair(12, 0, 0) { New = true });
			Assert.AreEqual(string.Empty, row.SecondCurrencyShortName);
			Assert.AreEqual(string.Empty, row.BaseCurrencyShortName);

			row.CurrencyPair = Pair(Currency(810, "RUB", "Рубль"), Currency(840, "USD", "Доллар"), 0);

			Assert.AreEqual("(USD) Доллар", row.SecondCurrencyShortName);
			Assert.AreEqual("(RUB) Рубль", row.BaseCurrencyShortName);
			Assert.AreEqual(CurrencyFactor.One, row.FactorCountOfIdSecondCurrency);
			Assert.AreEqual(810m, row.ExchCurrencyPair.IdBaseCurrency);
			Assert.AreEqual(840m, row.ExchCurrencyPair.IdSecondCurrency);

			row.CurrencyPair = Pair(Currency(810, "RUB", "Рубль"), Currency(392, "JPY", "Иена"), 100);

			Assert.AreEqual(CurrencyFactor.Hundred, row.FactorCountOfIdSecondCurrency);
			Assert.AreEqual(392m, row.ExchCurrencyPair.IdSecondCurrency);
		}
	}
}
