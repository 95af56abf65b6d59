/*
 * Checks that an alternative name of a stop-list entry reads back each alternative-name type it is
 * given, and that a second set replaces the first rather than keeping it.
 */
using NUnit.Framework;
using QUARATOR.FinancialMonitoring;

namespace QUARATOR.Tests.FinancialMonitoring
{
	[TestFixture]
	public class RStoplistEntryNameTests
	{
		[Test]
		public void AlternativeNameTypeReadsBackAsSet()
		{
			var name = new RStoplistEntryName(true, StoplistEntryNameType.Alternative);

			name.AlternativeNameType = StoplistEntryAlternativeNameType.fka;
			Assert.AreEqual(StoplistEntryAlternativeNameType.fka, name.AlternativeNameType);

			name.AlternativeNameType = StoplistEntryAlternativeNameType.nka;
			Assert.AreEqual(StoplistEntryAlternativeNameType.nka, name.AlternativeNameType);
		}
	}
}
