using NUnit.Framework;
using QUARATOR.View.Core;

namespace QUARATOR.Tests.View.Core
{
    /// <summary>
    /// The rules that the saved user settings of the forms rest on: the flag bits of a setting
    /// (bit 0 marks the setting in use) and the comparison that decides which values of a style
    /// are saved.
    /// </summary>
    [TestFixture]
    public class HelperTests
    {
        [Test]
        public void SetBitChangesOnlyItsOwnBit()
        {
            int flags = 6;
            Helper.SetBit(ref flags, 0, true);
            Assert.AreEqual(7, flags);
            Assert.AreEqual(1, Helper.GetBit(flags, 0));

            Helper.SetBit(ref flags, 1, false);
            Assert.AreEqual(5, flags);
            Assert.AreEqual(0, Helper.GetBit(flags, 1));
            Assert.AreEqual(1, Helper.GetBit(flags, 2));

            Helper.SetBit(ref flags, 0, false);
            Assert.AreEqual(4, flags);
        }

        [Test]
        public void IsEqualsComparesValuesOfDifferentTypesByText()
        {
            Assert.IsTrue(Helper.IsEquals(12.0, 12.0));
            Assert.IsTrue(Helper.IsEquals("12", 12));
            Assert.IsFalse(Helper.IsEquals("12", 13));
            Assert.IsTrue(Helper.IsEquals(null, null));
            Assert.IsFalse(Helper.IsEquals(null, ""));
            Assert.IsFalse(Helper.IsEquals("", null));
        }
    }
}
