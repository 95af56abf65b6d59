using NUnit.Framework;
using QUARATOR.BankProduct.DALDAVEL.ViewModels;

namespace QUARATOR.Tests.BankProduct.DALDAVEL.ViewModels
{
	/// <summary>
	/// A sub product of the product's sub products tab is in use while its link is not deleted; the
	/// default sub product is always in use.
	/// </summary>
	[TestFixture]
	public class RSubordinatesProductsVMTests
	{
		[Test]
		public void TheDefaultIsUsedAndASubProductOutOfUseIsNoLongerTheDefault()
		{
			RSubordinatesProductProxy link = new RSubordinatesProductProxy();
			link.New = true;
			link.Deleted = true;
			RSubordinatesProductsVM subProduct = new RSubordinatesProductsVM(link, true);

			subProduct.IsDefault = true;
			Assert.IsTrue(subProduct.IsUsing);
			Assert.IsFalse(link.Deleted);

			subProduct.IsUsing = false;
			Assert.IsTrue(link.Deleted);
			Assert.IsFalse(subProduct.IsDefault);
		}
	}
}
