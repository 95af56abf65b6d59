using NUnit.Framework;
using QUARATOR.Common;
using QUARATOR.CYDALIX;

namespace QUARATOR.Tests.CYDALIX
{
    /// <summary>
    /// The session pool that InitializeSQLSession sets up: a free connection is handed out again,
    /// a new one is opened while the others are busy, and a full pool shares a busy one.
    /// </summary>
    [TestFixture]
    public class RSharedConnectionPoolTests
    {
        private static RSharedConnectionPool CreatePool(int size)
        {
            return new RSharedConnectionPool(new RSimpleConnectionInfoProvider("OPERATOR", "secret", "LOCALDB"), size, 0, null, "TESTHOST");
        }

        [Test]
        public void ReleasedConnectionIsHandedOutAgain()
        {
            RSharedConnectionPool pool = CreatePool(2);
            IRSaveProvider first = pool.GetProvider();
            first.Dispose();

            Assert.AreSame(first, pool.GetProvider());
            pool.Dispose();
        }

        [Test]
        public void BusyConnectionsAreSharedOnlyWhenThePoolIsFull()
        {
            RSharedConnectionPool pool = CreatePool(2);
            IRSaveProvider first = pool.GetProvider();
            IRSaveProvider second = pool.GetProvider();
            IRSaveProvider third = pool.GetProvider();

            Assert.AreNotSame(first, second);
            Assert.AreSame(first, third);
            pool.Dispose();
        }
    }
}
