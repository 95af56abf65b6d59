using NUnit.Framework;
using QUARATOR.Business.PaymentDirectories;

namespace QUARATOR.Tests.Business.PaymentDirectories
{
	/// <summary>
	/// The currency transaction code in a payment's assignment text: read from the {VO…} marker
	/// or from the archived code, and put back in the marker's place.
	/// </summary>
	[TestFixture]
	public class RCurrencyTransactionAssignmentTests
	{
		[Test]
		public void MarkerCodeIsReadAndReplacedInItsPlace()
		{
			var assignment = new RCurrencyTransactionAssignment("Оплата {VO10100} по договору");

			Assert.IsTrue(assignment.IsUseVOInAssignment);
			Assert.AreEqual("10100", assignment.Code);
			Assert.AreEqual(10100m, assignment.ID);
			Assert.AreEqual("Оплата {VO20200} по договору", assignment.MakeAssignment(new RCurrencyTransactionDirectoryRecord(20200m)));
			// A null record removes the whole marker but keeps the spaces around it, leaving two
			// spaces.
			Assert.AreEqual("Оплата  по договору", assignment.MakeAssignment(null));
		}

		[Test]
		public void ArchivedCodeIsReadAndANewMarkerGoesFirst()
		{
			var assignment = new RCurrencyTransactionAssignment("Аренда\u000142");

			Assert.AreEqual("Аренда", assignment.Assignment);
			// The archived code 42 is padded with zeros to five digits, while ID keeps the plain
			// number.
			Assert.AreEqual("00042", assignment.Code);
			Assert.AreEqual(42m, assignment.ID);
			Assert.IsFalse(assignment.IsUseVOInAssignment);
			Assert.AreEqual("{VO00042}Аренда", assignment.MakeAssignment(new RCurrencyTransactionDirectoryRecord(42m)));
		}

		[Test]
		public void MarkerWithoutDigitsIsPlainText()
		{
			var assignment = new RCurrencyTransactionAssignment("Перевод {VOX}");

			Assert.IsFalse(assignment.IsUseVOInAssignment);
			Assert.AreEqual(string.Empty, assignment.Code);
			Assert.IsNull(assignment.ID);
			// Without digits the marker is not recognised, so the code is empty, ID is null and
			// MakeAssignment leaves the text as it was.
			Assert.AreEqual("Перевод {VOX}", assignment.MakeAssignment(null));
		}
	}
}
