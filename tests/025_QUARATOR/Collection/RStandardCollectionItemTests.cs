/*
 * Checks that two items with the same id and code are equal for hashing and lookup in a set, even
 * when their other two texts differ.
 */
using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.Collection;

namespace QUARATOR.Tests.Framework.Collection
{
	[TestFixture]
	public class RStandardCollectionItemTests
	{
		[Test]
		public void ItemsEqualByIdAndCodeAreFoundInASet()
		{
			var stored = new RStandardCollectionItem(5, "M", "Мес.", "Месяц");
			var renamed = new RStandardCollectionItem(5, "M", "Мес", "Месячный");

			Assert.IsTrue(new HashSet<RStandardCollectionItem> { stored }.Contains(renamed));
		}
	}
}
