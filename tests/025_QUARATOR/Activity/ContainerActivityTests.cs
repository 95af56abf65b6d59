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
		// A fresh log for each test: a step left running by one test writes to that test's log.
		private List<string> m_Log;

		private class Step : RLongActionActivity
		{
			public ActivityResultStatus Outcome = ActivityResultStatus.Ok;
			public int Delay;
			public List<string> Log;

			protected override void Process(IActivityParameters parameters)
			{
				Thread.Sleep(Delay);
				lock (Log) Log.Add(Name);
				SetResult(new RActivityResult(Outcome));
			}
		}

		private Step AddStep(IActivity container, string name, ActivityResultStatus outcome = ActivityResultStatus.Ok, int delay = 0)
		{
			Step step = (Step)RActivityFactory.Current.CreateChildActivity(typeof(Step), container);
			step.Name = name;
			step.Outcome = outcome;
			step.Delay = delay;
			step.Log = m_Log;
			return step;
		}

		private void RunToEnd(IActivity container)
		{
			ManualResetEvent done = new ManualResetEvent(false);
			container.Terminated += sender => done.Set();
			container.Start();
			Assert.IsTrue(done.WaitOne(10000), "the container did not terminate: " + string.Join(",", m_Log) + " " + container.State);
		}

		[SetUp]
		public void ClearLog()
		{
			m_Log = new List<string>();
			// The factory takes the application activity first, as the start creates it.
			if (RActivityFactory.Current.RootActivity == null)
				RActivityFactory.Current.CreateActivity<QUARATOR.Activity.Application.RApplicationActivity>();
		}

		[Test]
		public void AndContainerWaitsForAllItsChildren()
		{
			RAndRuleContainerActivity container = RActivityFactory.Current.CreateActivity<RAndRuleContainerActivity>();
			// The quick step ends once the container has started (a child that ends while its
			// container is still starting is not counted).
			AddStep(container, "quick", delay: 500);
			AddStep(container, "slow", delay: 1500);

			RunToEnd(container);

			CollectionAssert.AreEqual(new[] { "quick", "slow" }, m_Log);
		}

		[Test]
		public void OrContainerWaitsForAllItsChildren()
		{
			ROrRuleContainerActivity container = RActivityFactory.Current.CreateActivity<ROrRuleContainerActivity>();
			AddStep(container, "quick");
			AddStep(container, "slow", delay: 300);

			RunToEnd(container);

			CollectionAssert.AreEquivalent(new[] { "quick", "slow" }, m_Log);
		}
	}
}
