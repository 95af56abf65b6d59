using NUnit.Framework;
using QUARATOR.Business.Core;
using QUARATOR.Business.TypeManager.Reglament;

namespace QUARATOR.Tests.Reglament
{
    /// <summary>
    /// An execute profile keeps its parameter expressions as one stored text; the editor works on
    /// the parsed list, and a save packs that list back into the text.
    /// </summary>
    [TestFixture]
    public class ExecuteProfileMergeTests
    {
        [Test]
        public void MergeReplacesExpressionsAlreadyRead()
        {
            RExecuteProfile source = new RExecuteProfile { New = true, ProfileParametersExpressionsString = "B\x1a" + "2" };
            RExecuteProfile target = new RExecuteProfile { New = true, ProfileParametersExpressionsString = "A\x1a" + "1" };
            Assert.AreEqual("A", target.Expressions[0].Name);

            target.Merge(source, MergeMode.Clone);

            Assert.AreEqual(1, target.Expressions.Count);
            Assert.AreEqual("B", target.Expressions[0].Name);
        }
    }
}
