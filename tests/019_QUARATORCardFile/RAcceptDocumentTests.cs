using NUnit.Framework;
using QUARATOR.CardFile;

namespace QUARATOR.Tests.CardFile
{
	/// <summary>
	/// An acceptance's partial payment mark, as the card file reads and sets it: the first of its
	/// flags, '1' meaning partial payment is allowed, the other flags kept when it changes.
	/// </summary>
	[TestFixture]
	public class RAcceptDocumentTests
	{
		[Test]
		public void PartialPayMarkIsTheFirstFlagAndKeepsTheOthers()
		{
			var accept = new RAcceptDocument(true) { New = true };
			Assert.AreEqual(894, accept.TypeID);
			Assert.AreEqual(RPartialPayInAcceptInAdvanceGivenOut.No, accept.IsPartialPayEnabled);

			accept.Properties = "0101";
			accept.IsPartialPayEnabled = RPartialPayInAcceptInAdvanceGivenOut.Yes;
			Assert.AreEqual("1101", accept.Properties);
			Assert.AreEqual(RPartialPayInAcceptInAdvanceGivenOut.Yes, accept.IsPartialPayEnabled);

			accept.IsPartialPayEnabled = RPartialPayInAcceptInAdvanceGivenOut.No;
			Assert.AreEqual("0101", accept.Properties);
		}
	}
}
