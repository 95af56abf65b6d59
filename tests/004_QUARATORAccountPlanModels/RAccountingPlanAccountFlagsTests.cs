/*
 * Checks two account properties that are stored as codes: the resident status, kept as the last of
 * the twelve NodeFlags characters, and the period-begin measure, kept as a one-letter code. Each
 * test sets the typed property and the code in turn and checks that the two agree.
 */
using NUnit.Framework;
using QUARATOR.AccountPlan.Models;

namespace QUARATOR.Tests.AccountPlan.Models
{
	[TestFixture]
	public class RAccountingPlanAccountFlagsTests
	{
		[Test]
		public void ResidentStatusIsTheTwelfthFlagAndItsSwitchesResetOnlyTheirOwnStatus()
		{
			var account = new RAccountingPlanAccount { New = true };
			Assert.AreEqual(RRezidentStatusCoaAccount.None, account.RezidentStatus);

			account.RezidentStatus = RRezidentStatusCoaAccount.NotRezidentOnly;
			Assert.AreEqual("000000050002", account.NodeFlags);
			Assert.IsTrue(account.IsNotRezidentOnly);

			// Clearing the resident-only switch while the status is not-resident-only leaves the
			// status as it is. Only clearing the switch of the current status sets None, as the
			// next steps show.
			account.IsRezidentOnly = false;
			Assert.AreEqual(RRezidentStatusCoaAccount.NotRezidentOnly, account.RezidentStatus);

			account.IsRezidentOnly = true;
			Assert.AreEqual("000000050001", account.NodeFlags);
			account.IsRezidentOnly = false;
			Assert.AreEqual(RRezidentStatusCoaAccount.None, account.RezidentStatus);
			Assert.AreEqual("000000050000", account.NodeFlags);
		}

		[Test]
		public void PeriodMeasureReadsOnlyTheDayAndYearCodes()
		{
			var account = new RAccountingPlanAccount { New = true };
			Assert.AreEqual(RPeriodMeasure.Unknwon, account.PeriodBeginMeasure);

			account.PeriodBeginMeasureCode = "Y";
			Assert.AreEqual(RPeriodMeasure.Year, account.PeriodBeginMeasure);
			account.PeriodBeginMeasureCode = "M";
			Assert.AreEqual(RPeriodMeasure.Unknwon, account.PeriodBeginMeasure);

			account.PeriodBeginMeasure = RPeriodMeasure.Day;
			Assert.AreEqual("D", account.PeriodBeginMeasureCode);
			account.PeriodBeginMeasure = RPeriodMeasure.Unknwon;
			Assert.IsNull(account.PeriodBeginMeasureCode);
		}
	}
}
