using NUnit.Framework;
using QUARATOR.Business.Agree;

namespace QUARATOR.Tests.Business.Agree
{
	/// <summary>
	/// The save of an account's interest scheme row: what it sends to the database.
	/// </summary>
	[TestFixture]
	public class RAccountShemaTests
	{
		[Test]
		public void TheRowSaveSendsTheSchemeItLinks()
		{
			var account = new RAgreeAccount(null, 0m, false) { New = true };
			var schema = new RAccountShema(new RTarif(1m, account), 17m) { DisableAutoLoad = true };

			var adapter = new SaveN38ShemaAdapter(schema, 5m);

			Assert.AreEqual(17m, adapter.InterestShemaCode);
		}
	}
}
