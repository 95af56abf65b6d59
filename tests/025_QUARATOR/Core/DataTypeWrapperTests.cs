/*
 * Checks that wrapper values survive Serialize and then Assign: true stays true, "0" reads as
 * false and an unset flag as null. It also checks that "1;25" becomes a list of decimals.
 */
using NUnit.Framework;
using QUARATOR.Core;

namespace QUARATOR.Tests.Framework.Core
{
	[TestFixture]
	public class DataTypeWrapperTests
	{
		[Test]
		public void SerializedFlagIsAssignedBack()
		{
			var wrapper = new BoolWrapper();

			wrapper.Assign(new BoolWrapper(true).Serialize());
			Assert.AreEqual(true, wrapper.Value);
			wrapper.Assign("0");
			Assert.AreEqual(false, wrapper.Value);
			wrapper.Assign(new BoolWrapper().Serialize());
			Assert.IsNull(wrapper.Value);
		}

		[Test]
		public void NumbersFromTextAreAssignedAsList()
		{
			var wrapper = new NumberCollectionWrapper();

			wrapper.Assign("1;25");
			CollectionAssert.AreEqual(new[] { 1m, 25m }, wrapper.Value);
		}
	}
}
