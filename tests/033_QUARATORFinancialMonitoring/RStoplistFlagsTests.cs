/*
 * Tests that RStoplist keeps its plain flags and its error level settings independent: assigning
 * FlagsEnum replaces only the flag bits and leaves each error level as it was set, while each
 * error level setter leaves the flags and the other levels alone.
 */
using NUnit.Framework;
using QUARATOR.FinancialMonitoring;

namespace QUARATOR.Tests.FinancialMonitoring
{
	/// <summary>
	/// The stop-list screen edits the stop-list's flags and its error levels, which are stored together.
	/// </summary>
	[TestFixture]
	public class RStoplistFlagsTests
	{
		[Test]
		public void FlagsAndErrorLevelsAreKeptApart()
		{
			var stoplist = new RStoplist { New = true };

			stoplist.OperPhaseClientRecipientErrorLevel = RStoplistOperPhaseRecipientFlags.Error;
			stoplist.CheckClientAfterChangedErrorLevel = RStoplistCheckClientFlags.Off;
			// FlagsEnum is set between two error level assignments, so a setter that overwrote the
			// whole stored value in either direction would break one of the later assertions.
			stoplist.FlagsEnum = RStoplistFlags.SaveEntryHistory | RStoplistFlags.CanUseDocumentSeriesAndNumberRange;
			stoplist.OperPhaseAgreeClientRecipientErrorLevel = RStoplistOperPhaseRecipientFlags.NoValidate;

			Assert.IsTrue(stoplist.IsSaveEntryHistory);
			Assert.IsTrue(stoplist.CanUseDocumentSeriesAndNumberRange);
			Assert.IsFalse(stoplist.IsStoplistSubjectNameNonMandatory);
			Assert.AreEqual(RStoplistOperPhaseRecipientFlags.Error, stoplist.OperPhaseClientRecipientErrorLevel);
			Assert.AreEqual(RStoplistOperPhaseRecipientFlags.NoValidate, stoplist.OperPhaseAgreeClientRecipientErrorLevel);
			Assert.AreEqual(RStoplistCheckClientFlags.Off, stoplist.CheckClientAfterChangedErrorLevel);

			// This assignment drops both earlier flags, showing FlagsEnum replaces the flag bits
			// rather than adding to them, while the error levels survive.
			stoplist.FlagsEnum = RStoplistFlags.IsStoplistSubjectNameNonMandatory;

			Assert.IsFalse(stoplist.IsSaveEntryHistory);
			Assert.IsTrue(stoplist.IsStoplistSubjectNameNonMandatory);
			Assert.AreEqual(RStoplistOperPhaseRecipientFlags.Error, stoplist.OperPhaseClientRecipientErrorLevel);
			Assert.AreEqual(RStoplistCheckClientFlags.Off, stoplist.CheckClientAfterChangedErrorLevel);
		}
	}
}
