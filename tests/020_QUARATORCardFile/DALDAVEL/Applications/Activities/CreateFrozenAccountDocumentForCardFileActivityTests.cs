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
	/// The step that freezes accounts on a tax service's message: a message it cannot read is
	/// reported to the operation's errors, not thrown, and the step ends cancelled having frozen
	/// nothing.
	/// </summary>
	[TestFixture]
	public class CreateFrozenAccountDocumentForCardFileActivityTests
	{
		[Test]
		public void AMessageThatCannotBeReadEndsTheStepCancelledWithTheErrorAndNoDocuments()
		{
			if (RActivityFactory.Current.RootActivity == null)
				RActivityFactory.Current.CreateActivity<QUARATOR.Activity.Application.RApplicationActivity>();
			ScriptState state = new ScriptState(null, 1, false, null, null, null, new ActivityParameters(), true, null);
			CreateFrozenAccountDocumentForCardFileActivity step = new CreateFrozenAccountDocumentForCardFileActivity(state);
			ActivityParameters parameters = new ActivityParameters();
			parameters.Add(new RNamedNullableValue("WorkMode", new NumberWrapper(1m)));
			ManualResetEvent terminated = new ManualResetEvent(false);
			step.Terminated += sender => terminated.Set();
			RActivityFactory.Current.RootActivity.AddChildActivity(step);

			step.Start(parameters);

			Assert.IsTrue(terminated.WaitOne(10000), "the step kept running: " + step.State);
			Assert.AreEqual(1m, step.WorkMode.Value);
			Assert.AreEqual(ActivityResultStatus.Cancel, step.Result.Status);
			Assert.IsNotEmpty(state.ErrorCollection.GetOnlyErrorsCollection);
			Assert.IsEmpty(step.AccountsCollection);
			Assert.IsEmpty(step.FrozenAccountDocumentsCollection);
		}
	}
}
