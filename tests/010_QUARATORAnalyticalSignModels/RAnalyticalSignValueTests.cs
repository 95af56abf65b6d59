using NUnit.Framework;
using QUARATOR.AnalyticalSign.Models;

namespace QUARATOR.Tests.AnalyticalSign.Models
{
	[TestFixture]
	public class RAnalyticalSignValueTests
	{
		/// <summary>
		/// A value copied onto a document's sign takes the source's status, type, text and sign,
		/// and stays bound to its own document.
		/// </summary>
		[Test]
		public void CopyTakesTheSignButKeepsItsOwnDocument()
		{
			var source = new RAnalyticalSignValue { DocId = 10, SignId = 7, Type = RAnalyticalSignValueTypes.Debet, Value = "A1", Status = RAnalyticalSignValueStatuses.Disable };
			var target = new RAnalyticalSignValue { DocId = 20 };

			target.Copy(source);

			Assert.AreEqual(20m, target.DocId);
			Assert.AreEqual(7m, target.SignId);
			Assert.AreEqual(RAnalyticalSignValueTypes.Debet, target.Type);
			Assert.AreEqual(RAnalyticalSignValueStatuses.Disable, target.Status);
			Assert.AreEqual("A1", target.Value);
		}

		/// <summary>
		/// Resetting a value returns it to a new, active value with no value type and no text.
		/// </summary>
		[Test]
		public void ResetLeavesAnActiveValueWithoutType()
		{
			var value = new RAnalyticalSignValue { DocId = 10, Type = RAnalyticalSignValueTypes.Credit, Value = "A1", Status = RAnalyticalSignValueStatuses.Disable };

			value.ResetValues();

			Assert.IsTrue(value.New);
			Assert.AreEqual(RAnalyticalSignValueTypes.Non, value.Type);
			Assert.AreEqual(RAnalyticalSignValueStatuses.Enable, value.Status);
			Assert.AreEqual(string.Empty, value.Value);
			Assert.AreEqual(0m, value.DocId);
		}

		/// <summary>
		/// The signs of a journal record are told apart by the part they describe: the debit's
		/// values come out without the credit's, in their order, as the same objects.
		/// </summary>
		[Test]
		public void RecordValuesAreSplitByTheirPart()
		{
			var debit1 = new RAnalyticalSignValue { Type = RAnalyticalSignValueTypes.Debet, Value = "D1" };
			var credit = new RAnalyticalSignValue { Type = RAnalyticalSignValueTypes.Credit, Value = "C1" };
			var debit2 = new RAnalyticalSignValue { Type = RAnalyticalSignValueTypes.Debet, Value = "D2" };
			var values = new RAnalyticalSignValueFullCollection { debit1, credit, debit2 };

			var debit = values.getValuesByPart(RAnalyticalSignValueTypes.Debet);

			CollectionAssert.AreEqual(new[] { debit1, debit2 }, debit);
			Assert.AreEqual(0, values.getValuesByPart(RAnalyticalSignValueTypes.Correspondence).Count);
		}
	}
}
