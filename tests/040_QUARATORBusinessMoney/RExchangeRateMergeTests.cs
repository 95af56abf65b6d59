/*
 * Tests RExchangeRate.Merge, which brings a received exchange rate group into a local one. In
 * Replace mode the group takes the sent name and parent; departments are matched by department
 * identifier and currency pairs by base and second currency. Matched items are kept and take the
 * sent group's identifier, unmatched local ones are marked deleted, and sent ones with no match
 * are added as new. In KeepUsersMetadata mode the local group is left as it was.
 */
using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;

namespace QUARATOR.Tests.Business.Money
{
	[TestFixture]
	public class RExchangeRateMergeTests
	{
		private static RExchangeRate Group(string name, params RExchangeRateForDepartment[] departments)
		{
			var group = new RExchangeRate { New = true, Name = name };
			// Both collections are created here so that a group can be filled before it is merged.
			group.Departments = new RExchangeRateDepartmentsCollection();
			group.CurrencyPairsCollection = new RExchangeRateCurrencyPairsCollection();
			foreach (var department in departments)
				group.Departments.Add(department);
			return group;
		}

		private static RExchangeRateForDepartment Department(decimal id, decimal group)
		{
			return new RExchangeRateForDepartment(id, group) { New = true };
		}

		private static RExchangeRateCurrencyPair Pair(decimal group, decimal baseCurrency, decimal secondCurrency)
		{
			return new RExchangeRateCurrencyPair(group, baseCurrency, secondCurrency) { New = true };
		}

		[Test]
		public void ReplaceTakesTheSentGroupMatchingDepartmentsAndPairsByTheirKeys()
		{
			// Local items carry group 0 and sent ones group 7, so the identifier an item ends with
			// shows whether it was taken over.
			var kept = Department(1, 0);
			var dropped = Department(2, 0);
			var target = Group("Old", kept, dropped);
			var keptPair = Pair(0, 810, 840);
			var droppedPair = Pair(0, 810, 978);
			target.CurrencyPairsCollection.Add(keptPair);
			target.CurrencyPairsCollection.Add(droppedPair);

			var source = Group("Sent", Department(1, 7), Department(3, 7));
			source.IdParent = 5;
			source.CurrencyPairsCollection.Add(Pair(7, 810, 840));
			source.CurrencyPairsCollection.Add(Pair(7, 840, 978));

			target.Merge(source, MergeMode.Replace);

			Assert.AreEqual("Sent", target.Name);
			Assert.AreEqual(5m, target.IdParent);

			Assert.IsFalse(kept.Deleted);
			Assert.AreEqual(7m, kept.IdExchangeRate);
			// Department 2 has no match in the sent group and is marked deleted.
			Assert.IsTrue(dropped.Deleted);
			var addedDepartment = target.Departments.Single(d => d.IdDepartment == 3);
			Assert.IsTrue(addedDepartment.New);

			Assert.IsFalse(keptPair.Deleted);
			Assert.AreEqual(7m, keptPair.IdExchangeRate);
			Assert.IsTrue(droppedPair.Deleted);
			// The pair with base 840 and second currency 978 exists only in the sent group and is
			// added as a new pair.
			var addedPair = target.CurrencyPairsCollection.Single(p => p.IdBaseCurrency == 840 && p.IdSecondCurrency == 978);
			Assert.IsTrue(addedPair.New);
		}

		[Test]
		public void AMergeThatKeepsTheUsersMetadataLeavesTheGroupAsItIs()
		{
			var department = Department(1, 0);
			var target = Group("Old", department);
			var source = Group("Sent", Department(3, 7));

			target.Merge(source, MergeMode.KeepUsersMetadata);

			Assert.AreEqual("Old", target.Name);
			Assert.IsFalse(department.Deleted);
			Assert.AreEqual(1, target.Departments.Count);
		}
	}
}
