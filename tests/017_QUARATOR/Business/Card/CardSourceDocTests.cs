using NUnit.Framework;
using QUARATOR.Business.Card;

namespace QUARATOR.Tests.Card
{
	/// <summary>
	/// The card issue screen ticks the PIN signs one after another; each is a bit of one stored
	/// flag, so ticking one keeps the others.
	/// </summary>
	[TestFixture]
	public class CardSourceDocTests
	{
		[Test]
		public void TickingOnePinSignKeepsTheOther()
		{
			var doc = new RBaseCardSourceDoc { New = true };

			doc.IsDoNotChangePIN = true;
			doc.IsDoNotUseEnvelopePIN = true;

			Assert.IsTrue(doc.IsDoNotChangePIN);
			Assert.IsTrue(doc.IsDoNotUseEnvelopePIN);
		}
	}
}
