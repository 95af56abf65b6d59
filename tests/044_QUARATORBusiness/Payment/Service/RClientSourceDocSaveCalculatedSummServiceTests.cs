using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.Money;
using QUARATOR.Business.Payment;
using QUARATOR.Business.Payment.Service;
using QUARATOR.Common;
using QUARATOR.CYDALIX;

namespace QUARATOR.Tests.Business.Payment.Service
{
	/// <summary>
	/// What the save of a source document's calculated sums sends: each amount goes with the
	/// currency of its own sum.
	/// </summary>
	[TestFixture]
	public class RClientSourceDocSaveCalculatedSummServiceTests
	{
		private static object Sent(RServiceAdapter adapter, string name)
		{
			// Outside a transaction the session's context parameters are left as they are.
			var pool = new RSharedConnectionPool(new RSimpleConnectionInfoProvider("OPERATOR", "secret", "LOCALDB"), 1, 0, null, "TESTHOST");
			using (IRSaveProvider provider = pool.GetProvider())
			{
				adapter.GetAdapterPropertys(provider);
			}
			pool.Dispose();
			return adapter.Parameters.Cast<RLinkPropertyParam>().Single(p => p._Param.Name == name)._Param.Value;
		}

		[Test]
		public void TheFeeIsSentInTheFeeCurrency()
		{
			var rub = new RCurrency { New = true, ID = 643m, CRCF = 0.01m };
			var usd = new RCurrency { New = true, ID = 840m, CRCF = 0.01m };
			var doc = new RClientSourceDoc(true);
			doc.Sum = new RSum(rub, 10000m);
			doc.OperationFeeSum = new RSum(usd, 150m);
			doc.SmallCurrency = new RSum(rub, 0m);

			var service = new RClientSourceDocSaveCalculatedSummService(doc);

			Assert.AreEqual(840m, Sent(service, "p_nFCUR"));
		}
	}
}
