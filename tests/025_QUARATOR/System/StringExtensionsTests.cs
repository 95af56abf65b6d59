/*
 * Checks two SQL text helpers: a name is replaced only where it stands whole, and plain comments
 * are removed while the hint comment stays.
 */
using NUnit.Framework;

namespace QUARATOR.Tests.Framework.SystemExtensions
{
	[TestFixture]
	public class StringExtensionsTests
	{
		[Test]
		public void TokenIsReplacedOnlyAsAWholeName()
		{
			// AGID keeps its ID, because only the whole name is replaced.
			Assert.AreEqual("select AGID, 5 from A where X = 5",
				global::System.StringExtensions.ReplaceNotCommented("select AGID, ID from A where X = ID", "ID", "5"));
		}

		[Test]
		public void CommentsAfterAHintAreRemoved()
		{
			Assert.AreEqual("select /*+ INDEX(A) */ ID  from A",
				global::System.StringExtensions.RemoveCommentAndNormalaze("select /*+ INDEX(A) */ ID /* id */ from A"));
		}
	}
}
