using NUnit.Framework;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Common;

namespace QUARATOR.Tests.Business.Payment
{
	/// <summary>
	/// A cash symbol and amount pair: its cash symbol section follows its own owner's type.
	/// </summary>
	[TestFixture]
	public class RPairCashSymbolSumTests
	{
		[Test]
		public void APairWithoutOwnerDoesNotTakeTheSectionOfAnotherPair()
		{
			var rub = new RCurrency { New = true, ID = 643m, CRCF = 0.01m };
			var owner = new RObject(true);
			owner.TypeID = 948;
			var first = new RPairCashSymbolSum(owner, new RSum(rub, 0m), string.Empty);
			Assert.AreEqual(1, first.Part);

			var second = new RPairCashSymbolSum();

			Assert.AreEqual(0, second.Part);
		}
	}
}
