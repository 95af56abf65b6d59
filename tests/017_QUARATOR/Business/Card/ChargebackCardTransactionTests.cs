using NUnit.Framework;
using QUARATOR.Business.Card;
using QUARATOR.Business.Money;

namespace QUARATOR.Tests.Card
{
	/// <summary>
	/// What the chargeback screen saves of what is typed: the chargeback sum as the submission sum,
	/// and the message text in both the supplementary and the clearing record.
	/// </summary>
	[TestFixture]
	public class ChargebackCardTransactionTests
	{
		[Test]
		public void TypedSumAndTextGoToTheSavedRecords()
		{
			var currency = new RCurrency { New = true, CRCF = 0.01m };
			var chargeback = new RChargebackCardTransaction(true);
			chargeback.TransactionSum = new RSum(currency, 10000);
			chargeback.SubmissionTransactionSum = new RSum(currency, 10000);

			chargeback.Amount = 80;
			chargeback.ES21 = "Товар не получен";

			Assert.AreEqual(8000, chargeback.SubmissionTransactionSum.AmountInMinimalUnit);
			Assert.AreEqual(100, chargeback.TrAmount);
			Assert.AreEqual("Товар не получен", chargeback.NotOriginalExtension.MessTextBlock);
			Assert.AreEqual("Товар не получен", chargeback.ClearinngCycleRecordObject.TextMessage);
			Assert.IsTrue(chargeback.NeedToSave);
		}
	}
}
