using NUnit.Framework;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// A branch of a named list of choice gives the result whose code is its result number; -1
    /// means it gives none, and a result without a numeric code clears it.
    /// </summary>
    [TestFixture]
    public class NamedListOfChoiceItemTests
    {
        [Test]
        public void BranchResultFollowsItsResultNumber()
        {
            RNamedListOfChoiceItem branch = new RNamedListOfChoiceItem { New = true };
            Assert.IsNull(branch.CurrentResultColumn);

            branch.CurrentResultColumn = new RNamedListOfChoiceResultAvailableValue { New = true, Code = "12" };
            Assert.AreEqual(12m, branch.EnabledResultNumber);
            Assert.IsNotNull(branch.CurrentResultColumn);

            branch.CurrentResultColumn = new RNamedListOfChoiceResultAvailableValue { New = true, Code = "<Не задано>" };
            Assert.AreEqual(-1m, branch.EnabledResultNumber);
            Assert.IsNull(branch.CurrentResultColumn);

            branch.EnabledResultNumber = 3;
            branch.CurrentResultColumn = null;
            Assert.AreEqual(-1m, branch.EnabledResultNumber);
        }
    }
}
