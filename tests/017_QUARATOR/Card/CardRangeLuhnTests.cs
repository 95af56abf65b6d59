using NUnit.Framework;
using QUARATOR.Card.Model.Implementation;

namespace QUARATOR.Tests.Card
{
	/// <summary>
	/// The bin range editor's "Luhn check digit" box reads back what was set on the range.
	/// </summary>
	[TestFixture]
	public class CardRangeLuhnTests
	{
		[Test]
		public void LuhnGenerationTurnedOffReadsBackOff()
		{
			var range = new RCardRange(true, "Range");

			range.IsGenerateLuhn = false;

			Assert.IsFalse(range.IsGenerateLuhn);
		}
	}
}
