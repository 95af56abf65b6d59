/*
 * Checks how SearchWordValue.ItemsGridParent turns a saved string of activity codes into
 * classifier items of a tree. The items come back in the order the codes were saved, and the
 * trailing number gives the count of main codes. An empty string, or one without that count, gives
 * null.
 */
using System.Linq;
using NUnit.Framework;
using QUARATOR.Common;
using QUARATOR.Legal.Applications.ViewModels;

namespace QUARATOR.Tests.Legal.Applications.ViewModels
{
	/// <summary>
	/// The kinds of activity saved for a legal entity ("codes... N", the first N codes being the
	/// main ones) are read back into the choice's grid against the classifier tree.
	/// </summary>
	[TestFixture]
	public class SearchWordValueGridTests
	{
		private static RHierarchicalStructureItem Item(decimal id, string code, params RHierarchicalStructureItem[] children)
		{
			var item = new RHierarchicalStructureItem { New = true, ID = id, Name = code, Description = "Вид " + code };
			foreach (var child in children)
				item.Items.Add(child);
			return item;
		}

		private static RHierarchicalStructure Tree()
		{
			var tree = new RHierarchicalStructure(1) { New = true };
			// One root with groups 01 and 02, each holding one leaf: ids 111 and 121 for codes
			// 01.1 and 02.2.
			tree.Items.Add(Item(1, "A", Item(11, "01", Item(111, "01.1")), Item(12, "02", Item(121, "02.2"))));
			return tree;
		}

		[Test]
		public void MainCodesComeFirstAndTheirCountIsTheLastToken()
		{
			int mainCount;
			// The trailing 1 makes 02.2 the one main code, so 121 comes before 111 despite the
			// tree order.
			var items = SearchWordValue.ItemsGridParent(Tree(), "02.2 01.1 1", out mainCount);

			Assert.AreEqual(1, mainCount);
			CollectionAssert.AreEqual(new[] { 121m, 111m }, items.Select(i => i.ID).ToArray());
		}

		[Test]
		public void NoMainCodesOrNothingSavedOrNoCount()
		{
			int mainCount;
			var items = SearchWordValue.ItemsGridParent(Tree(), "01.1 02.2 0", out mainCount);
			Assert.AreEqual(0, mainCount);
			CollectionAssert.AreEqual(new[] { 111m, 121m }, items.Select(i => i.ID).ToArray());

			Assert.IsNull(SearchWordValue.ItemsGridParent(Tree(), "", out mainCount));
			Assert.IsNull(SearchWordValue.ItemsGridParent(Tree(), "01.1 02.2", out mainCount));
			Assert.AreEqual(0, mainCount);
		}
	}
}
