using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.BankTopology;
using QUARATOR.Common;
using QUARATOR.CYDALIX;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.Payment.Applications.ViewModels
{
	/// <summary>
	/// What the settlement screen sends to the preparation of an agent's settlement: the mode, the
	/// target (a whole agent, one agent's row or one position, the last one set wins) and the
	/// agreement the settlement runs on.
	/// </summary>
	[TestFixture]
	public class RAgentSettlementPrepareServiceTests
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
		public void AnAgentIsSentByItsIdWithNoAgreement()
		{
			var agent = new RPointOfService { New = true, ID = 42 };
			var service = new RAgentSettlementPrepareService(7, 8, MigomSettlementViewModel.WorkModeType.Export, agent);

			Assert.AreEqual(42m, Sent(service, "p_OBID"));
			Assert.AreEqual(0m, Sent(service, "p_AgreeID"));
			Assert.AreEqual(2m, Sent(service, "p_Mode"));
			Assert.AreEqual(7m, Sent(service, "p_OPID"));
			Assert.AreEqual(8m, Sent(service, "p_PHID"));
		}

		[Test]
		public void ARowSetAfterTheAgentReplacesItAndSendsItsAgreement()
		{
			var service = new RAgentSettlementPrepareService(7, 8, MigomSettlementViewModel.WorkModeType.MakeSettlement,
				new RPointOfService { New = true, ID = 42 });
			service.AgentSettlement = new AgentSettlementInfo { AgreeID = 300 };

			Assert.IsNull(service.Agent);
			Assert.IsNull(Sent(service, "p_OBID"));
			Assert.AreEqual(300m, Sent(service, "p_AgreeID"));
			Assert.AreEqual(1m, Sent(service, "p_Mode"));
		}
	}
}
