using System.Collections.Generic;
using System.Threading;
using NUnit.Framework;
using QUARATOR.Activity.Core;

namespace QUARATOR.Tests.Framework.Activity
{
	/// <summary>
	/// The rule containers, created and linked by RActivityFactory as the program does, with
	/// long-action steps that record their run. (RSequenceActivity shows a WPF message box on a
	/// failed step, so its methods don't load under Mono.)
	/// </summary>
	[TestFixture]
	public class ContainerActivityTests
	{
		private static readonly List<string> s_Log = new List<string>();

		private class Step : RLongActionActivity
		{
			public ActivityResultStatus Outcome = ActivityResultStatus.Ok;
			public int Delay;

			protected override void Process(IActivityParameters parameters)
			{
				Thread.Sleep(Delay);
				lock (s_Log) s_Log.Add(Name);
				SetResult(new RActivityResult(Outcome));
			}
		}

		private static Step AddStep(IActivity container, string name, ActivityResultStatus outcome = ActivityResultStatus.Ok, int delay = 0)
		{
			Step step = (Step)RActivityFactory.Current.CreateChildActivity(typeof(Step), container);
			step.Name = name;
			step.Outcome = outcome;
			step.Delay = delay;
			return step;
		}

		private static void RunToEnd(IActivity container)
		{
			ManualResetEvent done = new ManualResetEvent(false);
			container.Terminated += sender => done.Set();
			container.Start();
			Assert.IsTrue(done.WaitOne(10000), "the container did not terminate: " + string.Join(",", s_Log) + " " + container.State);
		}

		[SetUp]
		public void ClearLog()
		{
			lock (s_Log) s_Log.Clear();
			// The factory takes the application activity first, as the start creates it.
			if (RActivityFactory.Current.RootActivity == null)
				RActivityFactory.Current.CreateActivity<QUARATOR.Activity.Application.RApplicationActivity>();
		}

		[Test]
		public void AndContainerEndsWithItsFirstFinishedChild()
		{
			RAndRuleContainerActivity container = RActivityFactory.Current.CreateActivity<RAndRuleContainerActivity>();
			AddStep(container, "quick");
			Step slow = AddStep(container, "slow", delay: 3000);

			RunToEnd(container);

			CollectionAssert.AreEqual(new[] { "quick" }, s_Log);
			Assert.AreNotEqual(ActivityState.Started, slow.State);
		}

		[Test]
		public void OrContainerWaitsForAllItsChildren()
		{
			ROrRuleContainerActivity container = RActivityFactory.Current.CreateActivity<ROrRuleContainerActivity>();
			AddStep(container, "quick");
			AddStep(container, "slow", delay: 300);

			RunToEnd(container);

			CollectionAssert.AreEquivalent(new[] { "quick", "slow" }, s_Log);
		}
	}
}
