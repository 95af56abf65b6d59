using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.Financial;
using QUARATOR.Common;
using QUARATOR.CYDALIX;

namespace QUARATOR.Tests.Financial.Application.ViewModels
{
	/// <summary>
	/// The search that the repayment from an account screen makes for an account registered in the
	/// system, once its number is typed: what it sends to the database.
	/// </summary>
	[TestFixture]
	public class RepaymentDebtFromAccountTests
	{
		[Test]
		public void TheSearchSendsTheTypedNumberAndTheRegisteredStateAndReadsBackTheId()
		{
			var search = new RGetAccountByNameAdapter("40702810900000000001", AccountState.Register);
			var pool = new RSharedConnectionPool(new RSimpleConnectionInfoProvider("OPERATOR", "secret", "LOCALDB"), 1, 0, null, "TESTHOST");
			using (IRSaveProvider provider = pool.GetProvider())
			{
				search.GetAdapterPropertys(provider);
			}
			pool.Dispose();

			var sent = search.Parameters.Cast<RLinkPropertyParam>().ToDictionary(p => p._Param.Name, p => p._Param);
			Assert.AreEqual("40702810900000000001", sent["p_sACCN"].Value);
			Assert.AreEqual((decimal)AccountState.Register, sent["p_nACST"].Value);
			// The account's id comes back in the output parameter.
			Assert.IsTrue(sent["p_nACNC"].IsOutput);
			Assert.IsFalse(sent["p_sACCN"].IsOutput);
		}
	}
}
