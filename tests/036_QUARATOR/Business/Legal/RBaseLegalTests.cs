using NUnit.Framework;
using QUARATOR.Business.Legal;

namespace QUARATOR.Tests.Business.Legal
{
	/// <summary>
	/// The categories of a legal entity: switching the individual category on clears the bank
	/// category's flags.
	/// </summary>
	[TestFixture]
	public class RBaseLegalTests
	{
		[Test]
		public void IndividualCategoryStaysOnAfterClearingSeveralBankFlags()
		{
			var legal = new RBaseLegal(true);
			legal.IsBankCounterparty = true;
			legal.IsCorrespondentBank = true;

			legal.IsCategoryInd = true;

			Assert.IsTrue(legal.IsCategoryInd);
			Assert.AreEqual(RLegalIndTypes.INDIVIDUAL_ENTREPRENEUR, legal.IndType);
			Assert.IsFalse(legal.IsCategoryFin);
		}
	}
}
