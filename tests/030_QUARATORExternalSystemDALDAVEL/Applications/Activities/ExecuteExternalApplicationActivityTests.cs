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
	/// The step that launches an outside program, started as the host starts a step: created with
	/// the step's script state, put under the root activity and started with the step's
	/// parameters. It records the launch line of the program it starts.
	/// </summary>
	[TestFixture]
	public class ExecuteExternalApplicationActivityTests
	{
		[SetUp]
		public void CreateRoot()
		{
			if (ServiceLocator.Instance == null)
				new UnityRun().Run();
			if (RActivityFactory.Current.RootActivity == null)
				RActivityFactory.Current.CreateActivity<QUARATOR.Activity.Application.RApplicationActivity>();
		}

		private static ExecuteExternalApplicationActivity Run(bool rollback, string appName, string appParams)
		{
			ScriptState state = new ScriptState(null, 1, rollback, null, null, null, new ActivityParameters(), true, 1m);
			ExecuteExternalApplicationActivity activity = new ExecuteExternalApplicationActivity(state);
			ManualResetEvent done = new ManualResetEvent(false);
			activity.Terminated += sender => done.Set();
			RActivityFactory.Current.RootActivity.AddChildActivity(activity);

			ActivityParameters parameters = new ActivityParameters();
			parameters.Add("ИмяПриложения", appName);
			parameters.Add("ПараметрыПриложения", appParams);
			parameters.Add(new RNamedNullableValue("СтрокаЗапуска", new StringWrapper()));
			activity.Start(parameters);

			Assert.IsTrue(done.WaitOne(10000), "the step did not end: " + activity.State);
			return activity;
		}

		[Test]
		public void LaunchesTheProgramAndRecordsItsLaunchLine()
		{
			ExecuteExternalApplicationActivity activity = Run(false, "/bin/true", "-x");

			Assert.AreEqual(ActivityResultStatus.Ok, activity.Result.Status);
			Assert.AreEqual("/bin/true -x", activity.AppExecString.Value);
		}

		[Test]
		public void AProgramThatCannotStartLeavesNoLaunchLine()
		{
			ExecuteExternalApplicationActivity activity = Run(false, "/no/such/program", "-x");

			Assert.AreEqual(ActivityState.Terminated, activity.State);
			Assert.IsTrue(activity.AppExecString.IsNull);
		}
	}
}
