using NUnit.Framework;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Tests.Business.BankTopology
{
	/// <summary>
	/// The class of a point of service is kept in the second position of its type mask.
	/// </summary>
	[TestFixture]
	public class RPointOfServiceTests
	{
		[Test]
		public void ANewPointWithoutAMaskTakesItsClass()
		{
			RPointOfService point = new RPointOfService { New = true };

			point.Class = EnumType.PointOfService;

			Assert.AreEqual(EnumType.PointOfService, point.Class);
		}
	}
}
