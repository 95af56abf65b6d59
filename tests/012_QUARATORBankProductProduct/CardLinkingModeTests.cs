using System.Linq;
using NUnit.Framework;
using QUARATOR.BankProduct.Product;
using QUARATOR.Core;

namespace QUARATOR.Tests.BankProduct.Product
{
	[TestFixture]
	public class CardLinkingModeTests
	{
		/// <summary>
		/// The product editor offers the card linking modes through this dictionary; a mode known
		/// under two names would make it throw.
		/// </summary>
		[Test]
		public void ProductEditorListsEachCardLinkingModeOnce()
		{
			var modes = EnumUtility.GetDictionary<RPosibleLinkingCard>();

			CollectionAssert.AreEquivalent(
				new[] { RPosibleLinkingCard.None, RPosibleLinkingCard.Only, RPosibleLinkingCard.Prohibited, RPosibleLinkingCard.ProductMeta },
				modes.Keys.ToArray());
			Assert.AreEqual("Обязательно", modes[RPosibleLinkingCard.Only]);
		}
	}
}
