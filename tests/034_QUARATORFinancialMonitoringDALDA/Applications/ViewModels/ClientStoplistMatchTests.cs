using NUnit.Framework;
using QUARATOR.FinancialMonitoring;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.Activities;
using QUARATOR.FinancialMonitoring.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.FinancialMonitoring.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// On the screen of a client's stop-list changes, the remark typed on a match row is the remark
	/// of the match that the client's save passes on, and only a newly found match takes one.
	/// </summary>
	[TestFixture]
	public class ClientStoplistMatchTests
	{
		[Test]
		public void RemarkOfAnAddedRowGoesIntoItsMatch()
		{
			var match = new RStoplistMatchExtended { New = true };
			var added = new ClientStoplistMatchViewModel(true, ClientStoplistMatchAction.Added, match);
			var removed = new ClientStoplistMatchViewModel(true, ClientStoplistMatchAction.Removed, new RStoplistMatchExtended { New = true });

			added.Remark = "Совпадение подтверждено";

			Assert.AreEqual("Совпадение подтверждено", match.Remark);
			Assert.IsTrue(added.IsCanEditRemark);
			Assert.IsFalse(removed.IsCanEditRemark);
		}
	}
}
