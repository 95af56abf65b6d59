/*
 * Tests that RStoplistEntryIdentDocRange keeps its series and range type in step: a non-empty
 * series makes the range a series range, and choosing a number range clears the series.
 */
using NUnit.Framework;
using QUARATOR.FinancialMonitoring;

namespace QUARATOR.Tests.FinancialMonitoring
{
	[TestFixture]
	public class RStoplistEntryIdentDocRangeTests
	{
		[Test]
		public void SeriesAndRangeTypeFollowEachOther()
		{
			var range = new RStoplistEntryIdentDocRange(true);

			range.Series = "AB";
			Assert.AreEqual(StoplistEntryIdentDocRangeType.SeriesRange, range.RangeType);

			range.RangeType = StoplistEntryIdentDocRangeType.NumberRange;
			Assert.AreEqual(string.Empty, range.Series);
			Assert.AreEqual(StoplistEntryIdentDocRangeType.NumberRange, range.RangeType);

			range.Series = "CD";
			Assert.AreEqual(StoplistEntryIdentDocRangeType.SeriesRange, range.RangeType);
			// A null series turns the range back into a number range, just as choosing the type
			// does.
			range.Series = null;
			Assert.AreEqual(StoplistEntryIdentDocRangeType.NumberRange, range.RangeType);
		}
	}
}
