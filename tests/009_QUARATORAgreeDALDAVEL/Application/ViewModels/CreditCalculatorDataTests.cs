using System;
using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.Agree.DALDAVEL.Application.ViewModels;

namespace QUARATOR.Tests.Agree.DALDAVEL.Application.ViewModels
{
	[TestFixture]
	public class CreditCalculatorDataTests
	{
		private static StartCalculationProcedureAdapter Result(decimal? csid, DateTime? dtex, decimal? norp)
		{
			// The calculator sends these values and reads back what the server left in them.
			return new StartCalculationProcedureAdapter(7m, csid, 15m, 5000m, 450m, 3m, 12.5m, 0m,
				new DateTime(2021, 3, 1), dtex, norp, 2m);
		}

		/// <summary>
		/// A calculation the server gave no id, close date or payment count shows id 0, a period
		/// that ends on its opening date and no payments; given values are shown as they come.
		/// </summary>
		[Test]
		public void ServerResultFillsTheCalculationAndMissingValuesGetTheirDefaults()
		{
			var empty = new CreditCalculatorData(Result(null, null, null));
			Assert.AreEqual(0m, empty.IDCalc);
			Assert.AreEqual(new DateTime(2021, 3, 1), empty.DateClose);
			Assert.AreEqual(0m, empty.NumberPeriodicPayments);
			Assert.AreEqual(15m, empty.ProductID);
			Assert.AreEqual(2m, empty.NumberCalc);

			var full = new CreditCalculatorData(Result(40m, new DateTime(2022, 3, 1), 12m));
			Assert.AreEqual(40m, full.IDCalc);
			Assert.AreEqual(new DateTime(2022, 3, 1), full.DateClose);
			Assert.AreEqual(12m, full.NumberPeriodicPayments);
		}

		/// <summary>
		/// The credit period is told in days, months or years after its unit, weeks, decades,
		/// half-months and quarters converted; an unknown unit gives the date range alone.
		/// </summary>
		[Test]
		public void CreditPeriodIsToldInItsUnitOrAsTheDateRange()
		{
			var data = new CreditCalculatorData(Result(null, new DateTime(2021, 9, 1), null));
			data.NumberPeriods = 2;
			string range = new DateTime(2021, 3, 1).ToShortDateString() + " – " + new DateTime(2021, 9, 1).ToShortDateString();

			data.PeriodType = 4;
			Assert.AreEqual("Дней: 30 (" + range + ")", data.CreditPeriodString);
			data.PeriodType = 6;
			Assert.AreEqual("Месяцев: 6 (" + range + ")", data.CreditPeriodString);
			data.PeriodType = 7;
			Assert.AreEqual("Лет: 2 (" + range + ")", data.CreditPeriodString);
			data.PeriodType = 0;
			Assert.AreEqual("С " + new DateTime(2021, 3, 1).ToShortDateString() + " – по " + new DateTime(2021, 9, 1).ToShortDateString(), data.CreditPeriodString);
		}

		/// <summary>
		/// A new exchange rate tells the fields that show the sums at the rate to refresh, so they
		/// do not keep the sums at the old rate.
		/// </summary>
		[Test]
		public void NewRateRefreshesTheSumsShownAtTheRate()
		{
			var data = new CreditCalculatorData { SumCredit = 1000m, MonthlyPayment = 120m, SumPercent = 300m, SumComm = 10m };
			var raised = new List<string>();
			data.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);

			data.CurrCoeff = 2.5m;

			CollectionAssert.IsSubsetOf(new[] { "SumCreditExp", "MonthlyPaymentExp", "SumPercentExp", "SumCommExp" }, raised);
			Assert.AreEqual(2500m, data.SumCreditExp);
		}
	}
}
