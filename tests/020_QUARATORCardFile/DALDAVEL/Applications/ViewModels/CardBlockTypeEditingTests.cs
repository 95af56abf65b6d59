using System.Collections.Generic;
using NUnit.Framework;
using QUARATOR.Card;
using QUARATOR.Collection;

namespace QUARATOR.Tests.CardFile.DALDAVEL.Applications.ViewModels
{
	/// <summary>
	/// The rules of a card block type that the block types editor rests on: its "not set" action (ID 0)
	/// clears the stored action, its block codes change only when the list is assigned again, and an
	/// internal type becomes standard, so the editor keeps it read-only and undeletable.
	/// </summary>
	[TestFixture]
	public class CardBlockTypeEditingTests
	{
		// A type the editor adds: marked new, so it is not loaded from the database.
		private static RCardBlockType NewType()
		{
			RCardBlockType type = new RCardBlockType();
			type.New = true;
			return type;
		}

		[Test]
		public void NotSetActionClearsTheStoredAction()
		{
			RCardBlockType type = NewType();
			type.DefaultSetISRS = new RStandardCollectionItem(2, "2", "2", "Снять");
			Assert.AreEqual("2", type.GetParamValue("ExtendedAttributes/DefaultSetISRS"));

			type.DefaultSetISRS = new RStandardCollectionItem(0, "0", "0", "<Не задан>");

			Assert.AreEqual(string.Empty, type.GetParamValue("ExtendedAttributes/DefaultSetISRS"));
		}

		[Test]
		public void BlockCodesChangeOnlyWhenAssignedAgain()
		{
			RCardBlockType type = NewType();
			type.BlockCodes = new List<string> { "41" };

			type.BlockCodes.Add("43");
			CollectionAssert.AreEqual(new[] { "41" }, type.BlockCodes);

			List<string> codes = new List<string>(type.BlockCodes);
			codes.Add("43");
			type.BlockCodes = codes;
			CollectionAssert.AreEqual(new[] { "41", "43" }, type.BlockCodes);
		}

		[Test]
		public void InternalTypeBecomesStandard()
		{
			RCardBlockType type = NewType();
			type.SetParamValues("ExtendedAttributes/IsInternal", new List<string> { "0" });
			Assert.IsFalse(type.IsInternal);
			Assert.IsFalse(type.IsStandart);

			type.SetParamValues("ExtendedAttributes/IsInternal", new List<string> { "3" });

			Assert.IsTrue(type.IsInternal);
			Assert.IsTrue(type.IsStandart);
		}
	}
}
