/*
 * Checks that reading AreEqual twice does not add the same difference to the protocol twice. The
 * protocol line is the object name, then the property with its old and new values.
 */
using NUnit.Framework;
using QUARATOR.Common;

namespace QUARATOR.Tests.Framework.Common
{
	[TestFixture]
	public class CompareResultTests
	{
		[Test]
		public void ProtocolHoldsEachDifferenceOnceHoweverOftenTheResultIsRead()
		{
			var result = new RCompareResalt("Report", null, null, "Отчет");
			result.DifList.Add(new RCompareResaltSimpleProp("Name", "Остатки", "Обороты", false, "Имя"));

			Assert.IsFalse(result.AreEqual);
			Assert.IsFalse(result.AreEqual);
			Assert.AreEqual("Report=>Name(Остатки=>Обороты)", result.DiffProtocol.ToString());
		}
	}
}
