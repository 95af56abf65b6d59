using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.Business.Card;
using QUARATOR.Business.Money;

namespace QUARATOR.Tests.Card
{
	/// <summary>
	/// What the chargeback screen saves of what is typed: the chargeback sum as the submission sum,
	/// and the message text in both the supplementary and the clearing record; the sum proportional
	/// to the operation's.
	/// </summary>
	[TestFixture]
	public class ChargebackCardTransactionTests
	{
		/// <summary>
		/// A new chargeback of an operation of 100, submitted for 100.
		/// </summary>
		private static RChargebackCardTransaction NewChargeback()
		{
			var currency = new RCurrency { New = true, CRCF = 0.01m };
			var chargeback = new RChargebackCardTransaction(true);
			chargeback.TransactionSum = new RSum(currency, 10000);
			chargeback.SubmissionTransactionSum = new RSum(currency, 10000);
			return chargeback;
		}

		[Test]
		public void TypedSumAndTextGoToTheSavedRecords()
		{
			var chargeback = NewChargeback();

			chargeback.Amount = 80;
			chargeback.ES21 = "Товар не получен";

			Assert.AreEqual(8000, chargeback.SubmissionTransactionSum.AmountInMinimalUnit);
			Assert.AreEqual(100, chargeback.TrAmount);
			Assert.AreEqual("Товар не получен", chargeback.NotOriginalExtension.MessTextBlock);
			Assert.AreEqual("Товар не получен", chargeback.ClearinngCycleRecordObject.TextMessage);
			Assert.IsTrue(chargeback.NeedToSave);
		}

		[Test]
		public void TickedProportionalSumIsAnnouncedAndScalesTheChargebackSum()
		{
			var chargeback = NewChargeback();
			chargeback.СhargebackTrAmountFull = chargeback.TrAmount;
			var changed = new List<string>();
			chargeback.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

			chargeback.IsSumDepend = true;
			chargeback.СhargebackAmountFull = 90;
			chargeback.TrAmount = 40;

			CollectionAssert.Contains(changed, "IsSumDepend");
			Assert.AreEqual(36, chargeback.Amount);
		}
	}
}
