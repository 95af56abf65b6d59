using System.Reflection;
using NUnit.Framework;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;

namespace QUARATOR.Tests.BankTopology
{
	/// <summary>
	/// A firm's special limit edited in the grid: picking the empty currency leaves the limit without
	/// a currency, so it is no longer limited.
	/// </summary>
	[TestFixture]
	public class SpecLimitCurrencyTests
	{
		// The resident currency comes from the bank's settings; here it is given.
		private static readonly FieldInfo ResidentCurrency =
			typeof(RCurrencyManager).GetField("m_ResidentCurrency", BindingFlags.Static | BindingFlags.NonPublic);

		[Test]
		public void EmptyCurrencyPickedInTheGridLeavesTheLimitOff()
		{
			ResidentCurrency.SetValue(null, new RCurrency { New = true, CRCF = 0.01m });
			try
			{
				RSpecLimit limit = new RSpecLimit(1m, "VISA") { New = true };
				RSum sum = new RSum(new RCurrency { New = true, ID = 643m, CRCF = 0.01m }, 10000m);
				limit.Limit = sum;
				Assert.IsTrue(limit.IsLimit);

				sum.Currency = RCurrency.Empty;
				Assert.IsFalse(limit.IsLimit);
			}
			finally
			{
				ResidentCurrency.SetValue(null, null);
			}
		}
	}
}
