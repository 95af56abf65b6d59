using NUnit.Framework;
using QUARATOR.Common;
using QUARATOR.TypeManager.DALDAVEL.Applications.ViewModels;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// The hierarchic structure item selector's search and its restoring of the chosen items: a node
    /// opens when something below it matches the search word, and the chosen items come back from
    /// their names, the shallowest match first.
    /// </summary>
    [TestFixture]
    public class SearchWordValueTests
    {
        private static RHierarchicalStructureItem Item(decimal id, string name, string description, params RHierarchicalStructureItem[] children)
        {
            var item = new RHierarchicalStructureItem { New = true, ID = id, Name = name, Description = description };
            foreach (var child in children)
                item.Items.Add(child);
            return item;
        }

        [TearDown]
        public void ClearSearchWord()
        {
            SearchWordValue.Value = null;
        }

        [Test]
        public void SearchMatchesADescriptionBelowTheNodeInAnyCase()
        {
            var deep = Item(3, "Касса", "Приходный ордер");
            var root = Item(1, "Документы", "Все", Item(2, "Кассовые", "Касса банка", deep));

            SearchWordValue.Value = " ордер ";

            Assert.IsTrue(SearchWordValue.ExpandedRecurs(root));
            SearchWordValue.Value = "выписка";
            Assert.IsFalse(SearchWordValue.ExpandedRecurs(root));
        }

        [Test]
        public void ChosenItemsComeBackByNameShallowestFirst()
        {
            var menu = new RHierarchicalStructure { New = true };
            var deepA = Item(11, "A", "глубокий");
            menu.Items.Add(Item(1, "Ветка 1", "", Item(10, "B", "", deepA)));
            menu.Items.Add(Item(2, "Ветка 2", "", Item(20, "A", "мелкий")));

            var items = SearchWordValue.ItemsGrid(menu, "B A");

            Assert.AreEqual(2, items.Count);
            Assert.AreEqual(10m, items[0].ID);
            // The first branch that holds an "A" wins, however deep it lies there.
            Assert.AreEqual(11m, items[1].ID);
            Assert.AreEqual("глубокий", items[1].Description);
        }

        [Test]
        public void TheHandedOnListDropsItsTrailingNumber()
        {
            var menu = new RHierarchicalStructure { New = true };
            menu.Items.Add(Item(1, "Ветка", "", Item(10, "B", ""), Item(12, "C", "")));

            Assert.AreEqual(1, SearchWordValue.ItemsGridParent(menu, "B 7").Count);
            Assert.IsNull(SearchWordValue.ItemsGridParent(menu, "B C"));
            Assert.IsNull(SearchWordValue.ItemsGridParent(menu, ""));
        }
    }
}
