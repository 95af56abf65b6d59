using NUnit.Framework;
using QUARATOR.Payment.LetterOfCredit;

namespace QUARATOR.Tests.Business.Payment.LetterOfCredit
{
	/// <summary>
	/// A partial payment condition group of a letter of credit: a copy keeps the value of the chosen
	/// method only. (Its validation reads the type's metadata, whose class has WPF-typed fields, so
	/// it doesn't load under Mono.)
	/// </summary>
	[TestFixture]
	public class RPartialPaymentConditionGroupTests
	{
		[Test]
		public void CopyKeepsOnlyTheValueOfTheChosenMethod()
		{
			var group = new RPartialPaymentConditionGroup(true);
			group.Name = "Аванс";
			group.Percent = 30;
			group.ConstantAmount = 1000;
			group.DocumentNameList.Add("Счёт");
			group.IsPercentMethod = false;

			var copy = new RPartialPaymentConditionGroup(true);
			group.CloneTo(copy, false);

			Assert.IsNull(copy.Percent);
			Assert.AreEqual(1000m, copy.ConstantAmount);
			Assert.IsFalse(copy.IsPercentMethod);
			CollectionAssert.AreEqual(new[] { "Счёт" }, copy.DocumentNameList);

			group.IsPercentMethod = true;
			group.CloneTo(copy, false);

			Assert.AreEqual(30m, copy.Percent);
			Assert.IsNull(copy.ConstantAmount);
		}
	}
}
