using System;
using System.Linq;
using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.Business.Client;
using QUARATOR.Business.Client.Services;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CYDALIX;

namespace QUARATOR.Tests.Business.Client
{
	/// <summary>
	/// What the death fact step sends to the bank when it fixes a client's death: the client, the
	/// date of death entered on the screen and the death certificate among the client's documents.
	/// </summary>
	[TestFixture]
	public class FixClientDeathFactTests
	{
		/// <summary>
		/// A client whose documents are the ones given here rather than read from the database.
		/// </summary>
		private class ClientWithDocuments : RClient
		{
			private RClientIdentDocCollection documents;

			public override RClientIdentDocCollection IdentDocs
			{
				get { return documents ?? (documents = new RClientIdentDocCollection(this)); }
			}
		}

		[Test]
		public void TheFixSendsTheClientTheDateAndTheDeathCertificate()
		{
			var client = new ClientWithDocuments { New = true, ID = 501m, DeathDate = new DateTime(2020, 3, 14) };
			var certificate = new RClientIdentDoc(new RClientIdentDocType(25m), true, client);
			certificate.Series = "II-АБ";
			certificate.Number = "123456";
			client.IdentDocs.Add(certificate);
			var state = new ScriptState(null, 4, false, null, null, null, new ActivityParameters(), true, null);
			var fix = new RFixClientDeathFact(client, state);

			var pool = new RSharedConnectionPool(new RSimpleConnectionInfoProvider("OPERATOR", "secret", "LOCALDB"), 1, 0, null, "TESTHOST");
			using (IRSaveProvider provider = pool.GetProvider())
			{
				fix.GetAdapterPropertys(provider);
			}
			pool.Dispose();
			var sent = fix.Parameters.Cast<RLinkPropertyParam>().ToDictionary(p => p._Param.Name, p => p._Param.Value);

			Assert.AreEqual("PERSON.FixClientDeathFact", fix.ServiceName);
			Assert.AreEqual(501m, sent["p_nCLID"]);
			Assert.AreEqual(new DateTime(2020, 3, 14), sent["p_dtDETH"]);
			Assert.AreEqual("II-АБ", sent["p_sPSER"]);
			Assert.AreEqual("123456", sent["p_sPNUM"]);
			Assert.AreEqual(4m, Convert.ToDecimal(sent["p_nPHID"]));
		}
	}
}
