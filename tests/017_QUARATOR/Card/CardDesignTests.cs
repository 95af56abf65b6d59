using System.Linq;
using NUnit.Framework;
using QUARATOR.Business.Card;
using QUARATOR.Card.Model.Implementation;

namespace QUARATOR.Tests.Card
{
	/// <summary>
	/// The card group and bin range screens offer only the designs in force; an obsolete design
	/// stays on the cards that have it but is not offered again.
	/// </summary>
	[TestFixture]
	public class CardDesignTests
	{
		[Test]
		public void OnlyActualDesignsAreOffered()
		{
			var actual = new RCardDising(true, "Classic") { ApplicationState = CardDesingStates.Actual };
			var obsolete = new RCardDising(true, "Old") { ApplicationState = CardDesingStates.Obsolete };

			RCardDisingCollection offered = RCardDesignCollectionPull.GetActualDesigns(new ICardDising[] { obsolete, actual });

			CollectionAssert.AreEqual(new ICardDising[] { actual }, offered.Cast<ICardDising>().ToList());
		}
	}
}
