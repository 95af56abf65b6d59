using System.Linq;
using NUnit.Framework;
using QUARATOR.CYDALIX;

namespace QUARATOR.Tests.CYDALIX
{
    /// <summary>
    /// The cursor that a command shows while it waits for its connection, read from the assembly's
    /// resources.
    /// </summary>
    [TestFixture]
    public class ResourcesTests
    {
        [Test]
        public void TheWaitCursorIsACursorFile()
        {
            // Reserved 0, type 2 (cursor), one image.
            CollectionAssert.AreEqual(new byte[] { 0, 0, 2, 0, 1, 0 }, Resources.sqlwait.Take(6).ToArray());
        }
    }
}
