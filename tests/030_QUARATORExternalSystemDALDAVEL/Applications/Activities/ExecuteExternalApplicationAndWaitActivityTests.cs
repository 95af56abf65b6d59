using System.Threading;
using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;
using QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities;
using QUARATOR.Unity.Core;

namespace QUARATOR.Tests.ExternalSystem.Applications.Activities
{
	/// <summary>
	/// The step that runs an outside program and waits for it, started as the host starts a step:
	/// created with the step's script state, put under the root activity and started with the
	/// step's parameters. It hands the program's exit code back to the script; on rollback it
	/// starts nothing.
	/// </summary>
	[TestFixture]
	public class ExecuteExternalApplicationAndWaitActivityTests
	{
		[SetUp]
		public void CreateRoot()
		{
			if (ServiceLocator.Instance == null)
				new UnityRun().Run();
			if (RActivityFactory.Current.RootActivity == null)
				RActivityFactory.Current.CreateActivity<QUARATOR.Activity.Application.RApplicationActivity>();
		}

		private static ExecuteExternalApplicationAndWaitActivity Run(bool rollback, string appName, string appParams)
		{
			ScriptState state = new ScriptState(null, 1, rollback, null, null, null, new ActivityParameters(), true, 1m);
			ExecuteExternalApplicationAndWaitActivity activity = new ExecuteExternalApplicationAndWaitActivity(state);
			ManualResetEvent done = new ManualResetEvent(false);
			activity.Terminated += sender => done.Set();
			RActivityFactory.Current.RootActivity.AddChildActivity(activity);

			ActivityParameters parameters = new ActivityParameters();
			parameters.Add("ИмяПриложения", appName);
			parameters.Add("ПараметрыПриложения", appParams);
			parameters.Add(new RNamedNullableValue("КодОшибки", new NumberWrapper()));
			parameters.Add(new RNamedNullableValue("СтрокаЗапуска", new StringWrapper()));
			activity.Start(parameters);

			Assert.IsTrue(done.WaitOne(20000), "the step did not end: " + activity.State);
			return activity;
		}

		[Test]
		public void WaitsForTheProgramAndHandsBackItsExitCode()
		{
			ExecuteExternalApplicationAndWaitActivity activity = Run(false, "/bin/sh", "-c \"exit 3\"");

			Assert.AreEqual(ActivityResultStatus.Ok, activity.Result.Status);
			Assert.AreEqual(3m, activity.AppResultCode.Value);
			Assert.AreEqual("/bin/sh -c \"exit 3\"", activity.AppExecString.Value);
		}

		[Test]
		public void OnRollbackTheProgramIsNotRun()
		{
			ExecuteExternalApplicationAndWaitActivity activity = Run(true, "/bin/sh", "-c \"exit 3\"");

			Assert.AreEqual(ActivityResultStatus.Ok, activity.Result.Status);
			Assert.IsTrue(activity.AppResultCode.IsNull);
			Assert.IsTrue(activity.AppExecString.IsNull);
		}
	}
}
