using NUnit.Framework;
using QUARATOR.Legal;

namespace QUARATOR.Tests.Business.Legal
{
	/// <summary>
	/// A card range of a legal entity's unit, added from the unit's screen: filling its bounds is
	/// not a change, replacing a bound with another value is.
	/// </summary>
	[TestFixture]
	public class LegalUnitCardRangeTests
	{
		[Test]
		public void OnlyReplacingABoundWithAnotherValueMarksTheRangeChanged()
		{
			var range = new RLegalUnitCardRange(null) { New = true };

			range.MinRange = "427600";
			range.MaxRange = "427699";
			Assert.IsFalse(range.Changed);

			range.MaxRange = "427699";
			Assert.IsFalse(range.Changed);

			range.MaxRange = "427650";
			Assert.IsTrue(range.Changed);
		}
	}
}
