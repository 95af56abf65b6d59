/*
 * Tests REarlyRepaymentSourceDoc, whose repayment type and recalculation order are single
 * characters in FLAGS after its first character, and changing the repayment type to full also
 * clears the recalculation order.
 */
using NUnit.Framework;
using QUARATOR.Business.Repayment;

namespace QUARATOR.Tests.Business.Repayment
{
	/// <summary>
	/// An early repayment application keeps its repayment type and the schedule's recalculation
	/// order as digits of FLAGS.
	/// </summary>
	[TestFixture]
	public class REarlyRepaymentSourceDocTests
	{
		static REarlyRepaymentSourceDoc NewApplication(string flags)
		{
			var doc = new REarlyRepaymentSourceDoc();
			doc.New = true;
			doc.FLAGS = flags;
			return doc;
		}

		[Test]
		public void FullRepaymentClearsTheRecalculationOrder()
		{
			var doc = NewApplication("A");
			doc.RepaymentType = RepaymentTypes.Partial;
			doc.RecalScheduleType = RecalcScheduleTypes.NumberPayments;
			// The first character is left as it was and the two settings fill the next two places;
			// TrimEnd drops any padding after them.
			Assert.AreEqual("A20", doc.FLAGS.TrimEnd());
			Assert.AreEqual(RecalcScheduleTypes.NumberPayments, doc.RecalScheduleType);

			doc.RepaymentType = RepaymentTypes.Full;

			Assert.AreEqual(RepaymentTypes.Full, doc.RepaymentType);
			Assert.AreEqual(RecalcScheduleTypes.None, doc.RecalScheduleType);
			// Switching to Full changes both places at once, because the recalculation order is
			// cleared along with the type.
			Assert.AreEqual("A 1", doc.FLAGS.TrimEnd());
		}

		[Test]
		public void DigitsThatAreNoMemberReadAsError()
		{
			var doc = NewApplication("A78");

			// Digits that match no member of either enum read as Error instead of throwing.
			Assert.AreEqual(RecalcScheduleTypes.Error, doc.RecalScheduleType);
			Assert.AreEqual(RepaymentTypes.Error, doc.RepaymentType);
		}
	}
}
