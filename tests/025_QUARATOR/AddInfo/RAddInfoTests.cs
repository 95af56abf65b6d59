/*
 * Checks that values added to a field's list update its text and mark the field changed.
 */
using NUnit.Framework;
using QUARATOR.AddInfo;
using QUARATOR.Common;

namespace QUARATOR.Tests.Framework.AddInfo
{
	[TestFixture]
	public class RAddInfoTests
	{
		[Test]
		public void AnEntryAddedToAMultipleSelectionIsLeftToBeSaved()
		{
			var record = new RAddInfoBaseRecord();
			record.CategoryTypeText = "R";
			var field = new RAddInfo(new RObject(7, 3, "Клиент"), record);

			field.Values.Add("A");
			field.Values.Add("B");

			// Values join in the order added, with a semicolon: A, then B, gives "A;B".
			Assert.AreEqual("A;B", field.Value);
			Assert.IsTrue(field.Changed);
		}
	}
}
