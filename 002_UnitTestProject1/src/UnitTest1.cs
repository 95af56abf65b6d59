/*
 * NUnit fixture with one test that always fails and one empty test that passes.
 */
using NUnit.Framework;

namespace UnitTestProject1
{
    [TestFixture]
    public class UnitTest1
    {
        [Test]
        public void TestMethod1()
        {
            Assert.Fail("Тест должен упасть");
        }

        [Test]
        public void TestMethod2()
        {
        }
    }
}
