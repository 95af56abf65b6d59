using NUnit.Framework;
using QUARATOR.Business.Money;
using QUARATOR.Card.Model.Transactions;

namespace QUARATOR.Tests.Card
{
	/// <summary>
	/// A register's packet sum is stored as its currency and amount; clearing the sum clears both.
	/// </summary>
	[TestFixture]
	public class CardTransactionRegisterTests
	{
		[Test]
		public void ClearedPacketSumLeavesNoCurrencyOrAmount()
		{
			var register = new RCardTransactionRegister();
			register.PacketSumm = new RSum(new RCurrency { New = true, CRCF = 0.01m }, 500);

			register.PacketSumm = null;

			Assert.IsNull(register.PacketSumm);
			Assert.IsNull(register.SumCurency);
		}
	}
}
