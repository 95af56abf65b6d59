using System.Linq;
using NUnit.Framework;
using QUARATOR.BankProduct.Product;
using QUARATOR.Collection;

namespace QUARATOR.Tests.BankProduct.Product
{
	[TestFixture]
	public class AlgoritmBeginDayWorkTests
	{
		/// <summary>
		/// The start of a period is written as one string: the event's number, then the period
		/// unit, then the start type, each read back from its place after the number.
		/// </summary>
		[Test]
		public void StartOfPeriodIsWrittenAfterTheEventNumber()
		{
			var algoritm = new RAlgoritmBeginDayWork(string.Empty, "Период фиксации процентов по ссудной задолженности");

			algoritm.EventType = new RStandardCollectionItem(12, "12", "12", "Event");
			algoritm.PeriodType = new RStandardCollectionItem(3, "M", "M", "Month");
			algoritm.PeriodStartType = RAccrualAccountInterestPeriodStartType.NextPeriod;

			Assert.AreEqual("12M1", algoritm.Algoritm);
			Assert.AreEqual(RAccrualAccountInterestPeriodStartType.NextPeriod, new RAlgoritmBeginDayWork("12M1", null).PeriodStartType);
			Assert.AreEqual(RAccrualAccountInterestPeriodStartType.CurrentPeriod, new RAlgoritmBeginDayWork("7D0", null).PeriodStartType);
		}

		/// <summary>
		/// Choosing no start type clears the whole algorithm, and an algorithm without a start
		/// type, or one marked "-1", is reported as not chosen, under the prefix of its place.
		/// </summary>
		[Test]
		public void MissingStartIsReportedUnderItsPrefix()
		{
			var algoritm = new RAlgoritmBeginDayWork("12M1", "Период фиксации");

			algoritm.PeriodStartType = RAccrualAccountInterestPeriodStartType.None;
			var errors = algoritm.CheckValue("PeriodStartType");

			Assert.AreEqual(string.Empty, algoritm.Algoritm);
			Assert.AreEqual(RAccrualAccountInterestPeriodStartType.None, new RAlgoritmBeginDayWork("-1", null).PeriodStartType);
			Assert.AreEqual(1, errors.Count);
			StringAssert.StartsWith("Период фиксации. ", errors.First().Parameters);
			Assert.AreEqual(0, new RAlgoritmBeginDayWork("12M1", null).CheckValue("PeriodStartType").Count);
		}

		/// <summary>
		/// Choosing another event changes only the event's number at the start of the algorithm;
		/// the period unit and the start type after it stay, even where they repeat the old number.
		/// </summary>
		[Test]
		public void AnotherEventKeepsThePeriodAndStartType()
		{
			var algoritm = new RAlgoritmBeginDayWork("1M1", null);

			algoritm.EventType = new RStandardCollectionItem(2, "2", "2", "Event");

			Assert.AreEqual("2M1", algoritm.Algoritm);
		}

		/// <summary>
		/// A place with no algorithm stored yet takes the event chosen for it.
		/// </summary>
		[Test]
		public void EventIsWrittenWhereNoAlgorithmIsStored()
		{
			var algoritm = new RAlgoritmBeginDayWork(null, "Период начисления процентов");

			algoritm.EventType = new RStandardCollectionItem(12, "12", "12", "Event");

			Assert.AreEqual("12", algoritm.Algoritm);
		}
	}
}
