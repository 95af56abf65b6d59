using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.Financial;
using QUARATOR.Financial.OperationDocuments;

namespace QUARATOR.Tests.Financial.OperationDocument
{
	/// <summary>
	/// The operation document editor adds a wire under the next free unique number and renumbers
	/// the wires; it deletes one by marking it and taking it out of the numbering.
	/// </summary>
	[TestFixture]
	public class EditorWiresTests
	{
		// The editor's steps for "add" and "delete" on its wire toolbar.
		private static RFinancingItem AddWire(RTypicalOperationDocument document)
		{
			RFinancingItem wire = new RFinancingItem(document) { New = true };
			wire.UniqueNumber = document.FinItemCollection.GetNextUnicNumber();
			document.FinItemCollection.Add(wire);
			document.FinItemCollection.ReOrder();
			return wire;
		}

		private static void DeleteWire(RTypicalOperationDocument document, RFinancingItem wire)
		{
			wire.Deleted = true;
			wire.DocumentNumber = -1;
			document.FinItemCollection.ReOrder();
		}

		[Test]
		public void WiresStayNumberedWithoutGapsAndADeletedWireKeepsItsUniqueNumber()
		{
			RTypicalOperationDocument document = new RTypicalOperationDocument() { New = true };
			RFinancingItem first = AddWire(document);
			RFinancingItem second = AddWire(document);
			RFinancingItem third = AddWire(document);

			CollectionAssert.AreEqual(new[] { 0m, 1m, 2m }, new[] { first.UniqueNumber, second.UniqueNumber, third.UniqueNumber });
			CollectionAssert.AreEquivalent(new[] { 0, 1, 2 }, document.FinItemCollection.Select(w => w.DocumentNumber));

			DeleteWire(document, second);

			CollectionAssert.AreEquivalent(new[] { 0, 1 }, document.FinItemCollection.Where(w => !w.Deleted).Select(w => w.DocumentNumber));
			Assert.AreEqual(-1, second.DocumentNumber);
			// The deleted wire is saved as deleted, so its unique number is not given again.
			Assert.AreEqual(3m, AddWire(document).UniqueNumber);
		}
	}
}
