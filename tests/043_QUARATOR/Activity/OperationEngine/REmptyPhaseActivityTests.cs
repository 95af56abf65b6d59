using System.Threading;
using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.OperationEngine;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Tests.Core.OperationEngine
{
	/// <summary>
	/// A phase with no script: the operation engine makes it for the phase's script state, adds
	/// it as its child and starts it; it ends at once and keeps that state.
	/// </summary>
	[TestFixture]
	public class REmptyPhaseActivityTests
	{
		[Test]
		public void EmptyPhaseEndsAsSoonAsItStarts()
		{
			if (RActivityFactory.Current.RootActivity == null)
				RActivityFactory.Current.CreateActivity<QUARATOR.Activity.Application.RApplicationActivity>();
			ScriptState state = new ScriptState(null, 3, true, null, null, null, new ActivityParameters(), true, 55m);
			REmptyPhaseActivity phase = new REmptyPhaseActivity(state);
			ManualResetEvent done = new ManualResetEvent(false);
			phase.Terminated += sender => done.Set();

			RActivityFactory.Current.RootActivity.AddChildActivity(phase);
			phase.Start(new ActivityParameters());

			Assert.IsTrue(done.WaitOne(10000), "the phase did not end: " + phase.State);
			Assert.AreSame(state, phase.ScriptState);
		}
	}
}
