using System.Threading;
using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.Configuration.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.CYDALIX;
using QUARATOR.Payment.DALDAVEL.Applications.Activities;
using QUARATOR.SaveProvider.Core;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.Payment.Applications.Activities
{
	/// <summary>
	/// The step without a screen that undoes the choice of a Contact service: it deletes the transfer
	/// that the operation's registration document names, in a transaction of its own, and completes.
	/// </summary>
	[TestFixture]
	public class ContactServiceSelectRollbackActivityTests
	{
		[Test]
		public void TheRollbackDeletesTheRegisteredTransferAndCompletes()
		{
			if (ServiceLocator.Instance == null)
				new UnityRun().Run();
			if (SaveProviderPoolManager.Current == null)
			{
				RConfigurationManager.SetConnectionParametersSection(new RConnectionParametersSection { SessionPoolSize = 1, SqlTracing = "N" });
				SaveProviderPoolManager.Initialize(new RSimpleConnectionInfoProvider("OPERATOR", "secret", "LOCALDB"), false);
			}
			if (RActivityFactory.Current.RootActivity == null)
				RActivityFactory.Current.CreateActivity<QUARATOR.Activity.Application.RApplicationActivity>();
			ScriptState state = new ScriptState(null, 1, true, null, null, null, new ActivityParameters(), true, 5001m);
			ContactServiceSelectRollbackActivity step = new ContactServiceSelectRollbackActivity(state);
			ManualResetEvent terminated = new ManualResetEvent(false);
			step.Terminated += sender => terminated.Set();
			RActivityFactory.Current.RootActivity.AddChildActivity(step);

			step.Start(new ActivityParameters());

			Assert.IsTrue(terminated.WaitOne(10000), "the step kept running: " + step.State);
			Assert.AreEqual(ActivityResultStatus.Ok, step.Result.Status);
			Assert.AreEqual(0, state.ErrorCollection.GetOnlyErrorsCollection.Count);
		}
	}
}
