/*
 * Checks RWeakEventHandlerList. Handlers added under one key are combined into a single delegate
 * read back through the indexer, and removal takes away one subscription at a time. After Dispose
 * the list is empty and refuses additions.
 */
using System;
using NUnit.Framework;
using QUARATOR.Core;

namespace QUARATOR.Tests.Framework.Core
{
	[TestFixture]
	public class RWeakEventHandlerListTests
	{
		private class Subscriber
		{
			public int Calls;

			public void Handle(object sender, EventArgs e)
			{
				Calls++;
			}
		}

		private static readonly object Key = new object();

		[Test]
		public void HandlersOfAKeyAreCombinedAndRemovedOneSubscriptionAtATime()
		{
			var list = new RWeakEventHandlerList();
			var first = new Subscriber();
			var second = new Subscriber();
			EventHandler firstHandler = first.Handle;

			list.AddHandler(Key, firstHandler);
			// Adding the same handler twice subscribes it twice, so the first invocation calls
			// first.Handle two times.
			list.AddHandler(Key, firstHandler);
			list.AddHandler(Key, (EventHandler)second.Handle);
			((EventHandler)list[Key])(this, EventArgs.Empty);

			// Removes only one of the two subscriptions, so the second invocation calls first once
			// more (3 in all) and second again (2 in all).
			list.RemoveHandler(Key, firstHandler);
			((EventHandler)list[Key])(this, EventArgs.Empty);

			Assert.AreEqual(3, first.Calls);
			Assert.AreEqual(2, second.Calls);
			// A key that was never used reads as null.
			Assert.IsNull(list[new object()]);
		}

		[Test]
		public void DisposedListHasNoHandlersAndRefusesNewOnes()
		{
			var list = new RWeakEventHandlerList();
			list.AddHandler(Key, (EventHandler)new Subscriber().Handle);

			list.Dispose();

			Assert.IsTrue(list.IsDisposed);
			Assert.IsNull(list[Key]);
			Assert.Throws<ObjectDisposedException>(() => list.AddHandler(Key, (EventHandler)new Subscriber().Handle));
		}
	}
}
