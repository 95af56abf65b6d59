/*
 * Tests RStartedActivites, which listens to the Terminated event of each child activity added and
 * passes the ended activity to the callback given to its constructor. A child is forwarded only on
 * its first termination, and Dispose stops forwarding for every child.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NUnit.Framework;
using QUARATOR.Activity.Core;
using QUARATOR.Payment.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.Payment.Applications.ViewModels
{
	/// <summary>
	/// The list of child activities that the settlement screen starts and waits for.
	/// </summary>
	[TestFixture]
	public class RStartedActivitesTests
	{
		/// <summary>
		/// A minimal IActivity whose Terminate raises Terminated directly, so a test can end a
		/// child whenever it needs to; the other members return empty or fixed values.
		/// </summary>
		private class ChildActivity : IActivity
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
			public void AddChildActivity(IActivity activity) { }
			public event EventHandler Started { add { } remove { } }
			public event TerminateEventHandler Terminated;

			public void Terminate()
			{
				// The null check lets a child be terminated after every handler is gone, which the
				// dispose test depends on.
				if (Terminated != null)
				{
					Terminated(this);
				}
			}
		}

		[Test]
		public void EachTerminationIsForwardedOnceForTheActivityThatEnded()
		{
			var ended = new List<IActivity>();
			var started = new RStartedActivites(sender => ended.Add(sender));
			var first = new ChildActivity();
			var second = new ChildActivity();
			started.Add(first);
			started.Add(second);

			second.Terminate();
			// The second termination is not forwarded, so the list stops reacting to a child once
			// it has ended.
			second.Terminate();

			CollectionAssert.AreEqual(new IActivity[] { second }, ended);

			first.Terminate();

			// Callbacks arrive in termination order, not in the order the children were added.
			CollectionAssert.AreEqual(new IActivity[] { second, first }, ended);
		}

		[Test]
		public void NothingIsForwardedAfterDispose()
		{
			var ended = new List<IActivity>();
			var started = new RStartedActivites(sender => ended.Add(sender));
			var child = new ChildActivity();
			started.Add(child);

			started.Dispose();
			child.Terminate();

			Assert.IsEmpty(ended);
		}
	}
}
