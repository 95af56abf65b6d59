using NUnit.Framework;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.ExternalSystem.Applications.ViewModels
{
	/// <summary>
	/// The lines of an export file as the file view reads them: the record's id before the first
	/// '^', the error marker, and the amounts and counts that the test of the total record sums.
	/// </summary>
	[TestFixture]
	public class RABSExportFileRecordTests
	{
		[Test]
		public void TheIdIsTheNumberBeforeTheFirstCaretAndTheMarkerMakesAnError()
		{
			RABSExportFileRecord record = new RABSExportFileRecord("110^a^b???", 3);
			Assert.AreEqual(110, record.ID);
			Assert.IsTrue(record.IsError);
			Assert.AreEqual(3, record.LineNumber);

			RABSExportFileRecord noId = new RABSExportFileRecord("A1^a^b", 4);
			Assert.IsNull(noId.ID);
			Assert.IsFalse(noId.IsError);
		}

		[Test]
		public void TheTotalRecordGivesItsAmountAndCount()
		{
			decimal amount;
			int count;

			bool isTotal = new RABSExportFileRecord("2^3^150.50", 1).GetAmountAndCount(out amount, out count);

			Assert.IsTrue(isTotal);
			Assert.AreEqual(150.50m, amount);
			Assert.AreEqual(3, count);
		}

		[Test]
		public void APaymentRecordCountsOnceWithItsAmountColumnsSummed()
		{
			decimal amount;
			int count;

			bool isTotal = new RABSExportFileRecord("120^1^2^3^4^5^10.00^7^8^9^20.00^11^12^13^30.25", 2).GetAmountAndCount(out amount, out count);

			Assert.IsFalse(isTotal);
			Assert.AreEqual(60.25m, amount);
			Assert.AreEqual(1, count);
		}

		[Test]
		public void AMissingOrUnreadableAmountCountsNothing()
		{
			decimal amount;
			int count;

			new RABSExportFileRecord("110^1^2^3^4^x", 2).GetAmountAndCount(out amount, out count);
			Assert.AreEqual(0m, amount);
			Assert.AreEqual(0, count);

			new RABSExportFileRecord("130^1^2", 2).GetAmountAndCount(out amount, out count);
			Assert.AreEqual(0m, amount);
			Assert.AreEqual(0, count);
		}
	}
}
