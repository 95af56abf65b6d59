using NUnit.Framework;
using QUARATOR.External_System;

namespace QUARATOR.Tests.Business.ExternalSystem
{
	/// <summary>
	/// Places of a remittance's destination, as the destination selection reads and keeps them:
	/// a place is found by its name whatever its case, and a kept destination holds its own copy
	/// of each level's name.
	/// </summary>
	[TestFixture]
	public class PopulationAggregatesTests
	{
		private static RPopulationAggregate Place(string name)
		{
			return new RPopulationAggregate { Name = name };
		}

		[Test]
		public void PlaceIsFoundByNameWhateverItsCase()
		{
			RPopulationAggregateCollection places = new RPopulationAggregateCollection();
			places.Add(Place(null));
			places.Add(Place("Ташкент"));

			Assert.AreEqual("Ташкент", places.Find("ТАШКЕНТ").Name);
			Assert.IsNull(places.Find("Самарканд"));
			Assert.IsNull(places.Find(""));
			Assert.IsNull(places.Find(null));
		}

		[Test]
		public void KeptDestinationHoldsItsOwnCopyOfTheNames()
		{
			RPopulationAggregateStructure chosen = new RPopulationAggregateStructure { IsUnAddressed = true };
			chosen.Region.Name = "Московская";
			chosen.City.Name = "Химки";
			RPopulationAggregateStructure kept = new RPopulationAggregateStructure();

			kept.CloneFrom(chosen);
			chosen.City.Name = "Мытищи";

			Assert.IsTrue(kept.IsUnAddressed);
			Assert.AreEqual("Московская", kept.Region.Name);
			Assert.AreEqual("Химки", kept.City.Name);
			Assert.IsNull(kept.Area.Name);
			Assert.AreNotSame(chosen.Region, kept.Region);
		}
	}
}
