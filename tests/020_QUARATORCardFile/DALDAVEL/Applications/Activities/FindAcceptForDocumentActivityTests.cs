using System.Threading;
using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.CardFile.DALDAVEL.Applications.Activities;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Tests.CardFile.DALDAVEL.Applications.Activities
{
	/// <summary>
	/// The step that finds the acceptance of each payment under a contract: in mode 2 it takes the
	/// contract and the payment from the operation's documents, not from its own parameters.
	/// </summary>
	[TestFixture]
	public class FindAcceptForDocumentActivityTests
	{
		[Test]
		public void ModeTwoOnAnOperationWithoutDocumentsEndsWithNoAcceptAndNoError()
		{
			if (RActivityFactory.Current.RootActivity == null)
				RActivityFactory.Current.CreateActivity<QUARATOR.Activity.Application.RApplicationActivity>();
			ScriptState state = new ScriptState(null, 1, false, null, null, null, new ActivityParameters(), true, null);
			FindAcceptForDocumentActivity step = new FindAcceptForDocumentActivity(state);
			ActivityParameters parameters = new ActivityParameters();
			parameters.Add(new RNamedNullableValue("WorkMode", new NumberWrapper(2m)));
			ManualResetEvent terminated = new ManualResetEvent(false);
			step.Terminated += sender => terminated.Set();
			RActivityFactory.Current.RootActivity.AddChildActivity(step);

			step.Start(parameters);

			Assert.IsTrue(terminated.WaitOne(10000), "the step kept running: " + step.State);
			Assert.AreEqual(2m, step.WorkMode.Value);
			Assert.IsNull(step.Accept);
			Assert.AreEqual(ActivityResultStatus.Ok, step.Result.Status);
			Assert.AreEqual(0, state.ErrorCollection.GetOnlyErrorsCollection.Count);
		}
	}
}
