using NUnit.Framework;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.Tests.TypeManager
{
    /// <summary>
    /// The typical named list of choice form saves its four modes as letters of the list's
    /// properties: a mode turned on adds its letter once, a mode turned off takes away only its own.
    /// </summary>
    [TestFixture]
    public class TypicalNamedListOfChoiceTests
    {
        [Test]
        public void ModesAreSavedAsTheirOwnLetters()
        {
            var list = new RTypicalNamedListOfChoice { New = true };
            list.IsMoreThenOneValueOnBranchTree = true;
            list.IsWholeTreeWalkOnNamedChoiceTree = true;
            list.IsWholeTreeWalkOnNamedChoiceTree = true;
            Assert.AreEqual("LM", list.Properties);

            list.IsMoreThenOneValueOnBranchTree = false;
            Assert.AreEqual("M", list.Properties);
            Assert.IsFalse(list.IsNotCreateMoreThenOneNamedChoiceTree);
            Assert.IsTrue(list.IsWholeTreeWalkOnNamedChoiceTree);
        }
    }
}
