/*
 * Checks that RTypicalMenuItem.Merge in Clone mode copies every child of the source into an empty
 * target and orders the copies by OrdinalNumber.
 */
using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// A clone merge of a menu item copies the source's children and puts each at its ordinal
    /// number.
    /// </summary>
    [TestFixture]
    public class TypicalMenuItemMergeTests
    {
        /// <summary>
        /// Timeout fails the test if the merge runs past 20000 ms.
        /// </summary>
        [Test, Timeout(20000)]
        public void CloneMergeTakesChildrenWithGapsAndNoNumber()
        {
            RTypicalMenuItem source = new RTypicalMenuItem { New = true, Name = "Операции" };
            // The ordinals are 5, 2 and 0. Ordinal 5 lies beyond the child count and 0 gives no
            // number, yet all three children are expected, with ordinal 2 at index 1 and ordinal 0
            // at index 2.
            source.ChildrenItems.Add(new RTypicalMenuItem { New = true, ID = 1m, Name = "Счета", OrdinalNumber = 5 });
            source.ChildrenItems.Add(new RTypicalMenuItem { New = true, ID = 2m, Name = "Клиенты", OrdinalNumber = 2 });
            source.ChildrenItems.Add(new RTypicalMenuItem { New = true, ID = 3m, Name = "Справка", OrdinalNumber = 0 });

            RTypicalMenuItem target = new RTypicalMenuItem { New = true };
            target.Merge(source, MergeMode.Clone);

            Assert.AreEqual(3, target.ChildrenItems.Count);
            Assert.AreEqual("Клиенты", target.ChildrenItems[1].Name);
            Assert.AreEqual("Справка", target.ChildrenItems[2].Name);
        }
    }
}
