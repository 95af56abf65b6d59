using NUnit.Framework;
using QUARATOR.FinancialMonitoring.Oes.Services;
using QUARATOR.Tests.SaveProvider;

namespace QUARATOR.Tests.FinancialMonitoring.Oes
{
	/// <summary>
	/// The check whether an operational document is linked gives its session back to the pool.
	/// </summary>
	[TestFixture]
	public class OperationalDocumentExistenceCheckerTests
	{
		[Test]
		public void TheSessionIsReturnedAfterTheCheck()
		{
			using (var pool = new RecordedSessionPool())
			{
				new OperationalDocumentExistenceChecker().CheckExistence(5m);

				Assert.That(pool.Calls, Does.Contain("IRSaveProvider.Dispose"));
			}
		}
	}
}
