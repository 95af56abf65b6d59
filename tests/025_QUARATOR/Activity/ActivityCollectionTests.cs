/*
 * Checks GetActivity<T> on ActivityCollection and on ReadOnlyActivityCollection. Both return the
 * first listed activity that implements T, and null when none does or the collection is empty. Two
 * do-nothing activity types give the list one non-matching entry and two matching ones.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.Activity.Event;

namespace QUARATOR.Tests.Framework.Activity
{
	[TestFixture]
	public class ActivityCollectionTests
	{
		/// <summary>
		/// Implements IActivity with fixed answers and empty methods, and its events drop their
		/// handlers. Only its type matters to GetActivity.
		/// </summary>
		private class PlainActivity : IActivity
		{
			public IActivity Parent { get { return null; } }
			public ReadOnlyCollection<IActivity> ParentActivities { get { return new ReadOnlyCollection<IActivity>(new List<IActivity>()); } }
			public ActivityState State { get { return ActivityState.Created; } }
			public IActivityParameters Parameters { get { return null; } }
			public IActivityCollection ChildActivities { get { return new ActivityCollection(); } }
			public IActivityResult Result { get { return null; } }
			public string Name { get; set; }
			public void Start() { }
			public void Start(IActivityParameters parameters) { }
			public void Start(IActivityParameters parameters, IVisualActivity ownerActivity, string waitText) { }
			public void Terminate() { }
			public void AddChildActivity(IActivity activity) { }
			public event EventHandler Started { add { } remove { } }
			public event TerminateEventHandler Terminated { add { } remove { } }
		}

		private class QueueActivity : PlainActivity, IQueueActivity
		{
			public void RegisterOperationEventSubscriber() { }
			public void UnRegisterOperationEventSubscriber() { }
		}

		[Test]
		public void GetActivityFindsTheFirstActivityOfTheTypeOrNull()
		{
			var plain = new PlainActivity();
			var firstQueue = new QueueActivity();
			var secondQueue = new QueueActivity();
			var list = new List<IActivity> { plain, firstQueue, secondQueue };

			var collection = new ActivityCollection(list);
			var snapshot = new ReadOnlyActivityCollection(list);

			// Both queue activities match, and AreSame shows that the earlier one in list order is
			// returned, as the same instance.
			Assert.AreSame(firstQueue, collection.GetActivity<IQueueActivity>());
			Assert.AreSame(firstQueue, snapshot.GetActivity<IQueueActivity>());
			// No entry implements IApplicationActivity, so the search gives null rather than
			// throwing.
			Assert.IsNull(collection.GetActivity<IApplicationActivity>());
			Assert.IsNull(new ActivityCollection().GetActivity<IQueueActivity>());
		}
	}
}
