using NUnit.Framework;
using QUARATOR.BankProduct.DALDAVEL.ViewModels;
using QUARATOR.BankProduct.Product;
using QUARATOR.Collection;

namespace QUARATOR.Tests.BankProduct.DALDAVEL.ViewModels
{
	/// <summary>
	/// A repayment method of a credit product is in use while the product holds live settings rows
	/// of that method; switching it off marks its rows deleted and leaves the other methods' rows.
	/// </summary>
	[TestFixture]
	public class RRepaymentTypeVMTests
	{
		[Test]
		public void SwitchingAMethodOffDeletesOnlyItsRows()
		{
			var credit = new RCreditProductPart(new RProductBase(180, true));
			credit.SettignUpRepaymentOnCreditCollection = new RSettignUpRepaymentOnCreditCollection(credit);
			var annuity = new RStandardCollectionItem(2, "2", "2", "Аннуитет");
			var other = new RStandardCollectionItem(3, "3", "3", "Дифференцированный");
			var annuityRow = new RSettignUpRepaymentOnCredit(credit, true) { RepaymentType = annuity, OrderNumber = 1 };
			var otherRow = new RSettignUpRepaymentOnCredit(credit, true) { RepaymentType = other, OrderNumber = 2 };
			credit.SettignUpRepaymentOnCreditCollection.Add(annuityRow);
			credit.SettignUpRepaymentOnCreditCollection.Add(otherRow);
			var method = new RRepaymentTypeVM(annuity, credit, true);
			Assert.IsTrue(method.IsSet);
			Assert.AreEqual(1m, method.OrderNumber);

			method.IsSet = false;

			Assert.IsFalse(method.IsSet);
			Assert.IsNull(method.OrderNumber);
			Assert.IsTrue(annuityRow.Deleted);
			Assert.IsFalse(otherRow.Deleted);
		}
	}
}
