using NUnit.Framework;
using QUARATOR.Business.Agree;

namespace QUARATOR.Tests.Business.Agree
{
	/// <summary>
	/// The bank product of an agreement: it gives the agreement its product code and currency.
	/// </summary>
	[TestFixture]
	public class RBaseAgreeTests
	{
		[Test]
		public void AProductClearedFromANewAgreementLeavesItWithoutProductAndCurrency()
		{
			var agree = new RBaseAgree(true);

			agree.BankProduct = null;

			Assert.AreEqual(0m, agree.AGTP);
			Assert.AreEqual(0m, agree.CURC);
		}
	}
}
