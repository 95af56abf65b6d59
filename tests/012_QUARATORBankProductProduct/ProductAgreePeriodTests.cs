using NUnit.Framework;
using QUARATOR.BankProduct.Product;

namespace QUARATOR.Tests.BankProduct.Product
{
	[TestFixture]
	public class ProductAgreePeriodTests
	{
		/// <summary>
		/// A new product with no duration unit stored counts its agreement terms in days.
		/// </summary>
		[Test]
		public void NewProductCountsAgreementTermsInDays()
		{
			var product = new RProductBase(180, true);

			Assert.AreEqual("D", product.MinimalPeriodOfAgree.PeriodUnitTypeID);
			Assert.AreEqual("D", product.MaximalPeriodOfAgree.PeriodUnitTypeID);
		}

		/// <summary>
		/// The minimal and maximal terms share one unit: the maximal term assigned, and then
		/// edited, gives its unit to the minimal term, which keeps its own count.
		/// </summary>
		[Test]
		public void MaximalTermGivesItsUnitToTheMinimalTerm()
		{
			var product = new RProductBase(180, true);
			var maximal = new RTypicalAgreePeriod("M", 18);

			product.MaximalPeriodOfAgree = maximal;
			maximal.PeriodUnitTypeID = "Y";

			Assert.AreEqual("Y", product.MinimalPeriodOfAgree.PeriodUnitTypeID);
			Assert.AreEqual(0m, product.MinimalPeriodOfAgree.PeriodUnitCount);
			Assert.AreEqual(18m, product.MaximalPeriodOfAgree.PeriodUnitCount);
		}

		/// <summary>
		/// A product whose agreements close with the main agreement keeps that term once chosen.
		/// </summary>
		[Test]
		public void TermByMainAgreementIsKept()
		{
			var product = new RProductBase(180, true);

			product.ContractTerm = RContractTerms.ByMain;

			Assert.AreEqual(RContractTerms.ByMain, product.ContractTerm);
		}

		/// <summary>
		/// The kind of agreements reads back as chosen: the usual kind as usual, and no kind as
		/// not chosen.
		/// </summary>
		[Test]
		public void KindOfAgreementsIsKept()
		{
			var product = new RProductBase(180, true);

			product.SoldTypicalAgreeClassifier = RSoldTypicalAgreeClassifier.UsualAgree;
			var usual = product.SoldTypicalAgreeClassifier;
			product.SoldTypicalAgreeClassifier = RSoldTypicalAgreeClassifier.None;

			Assert.AreEqual(RSoldTypicalAgreeClassifier.UsualAgree, usual);
			Assert.AreEqual(RSoldTypicalAgreeClassifier.None, product.SoldTypicalAgreeClassifier);
		}
	}
}
