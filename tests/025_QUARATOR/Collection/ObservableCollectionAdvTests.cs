/*
 * Checks that AddRange appends a batch after the existing item and raises CollectionChanged only
 * once, with a Reset action instead of one Add per item.
 */
using System.Collections.Specialized;
using NUnit.Framework;
using QUARATOR.Collection;

namespace QUARATOR.Tests.Framework.Collection
{
	[TestFixture]
	public class ObservableCollectionAdvTests
	{
		[Test]
		public void AddRangeAddsAllItemsWithOneReset()
		{
			var collection = new ObservableCollectionAdv<int> { 1 };
			int notifications = 0;
			// Starts as Add, so the Reset assertion passes only if the handler really overwrote
			// it.
			NotifyCollectionChangedAction action = NotifyCollectionChangedAction.Add;
			collection.CollectionChanged += (s, e) => { notifications++; action = e.Action; };

			collection.AddRange(new[] { 2, 3, 4 });

			Assert.AreEqual(new[] { 1, 2, 3, 4 }, collection);
			Assert.AreEqual(1, notifications);
			Assert.AreEqual(NotifyCollectionChangedAction.Reset, action);
		}
	}
}
