using NUnit.Framework;
using QUARATOR.Business.Payment;
using QUARATOR.Core;

namespace QUARATOR.Tests.Business.Payment
{
	/// <summary>
	/// The operation phase's direction view lists a remittance's directions in their stored order;
	/// a transfer whose direction is not chosen yet holds a value that is not offered.
	/// </summary>
	[TestFixture]
	public class RemittanceDirectionTests
	{
		[Test]
		public void TheDirectionsAreListedInOrderWithoutTheUnsetValue()
		{
			var list = EnumUtility.GetDictionary<RemittanceDirection>(false);

			CollectionAssert.AreEqual(
				new[] { RemittanceDirection.Inside, RemittanceDirection.BetweenBranch, RemittanceDirection.Region,
					RemittanceDirection.Country, RemittanceDirection.International },
				list.Keys);
			Assert.AreEqual(RemittanceDirection.NoDirection, default(RemittanceDirection));
		}
	}
}
