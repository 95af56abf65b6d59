using NUnit.Framework;
using QUARATOR.Business.BankTopology;

namespace QUARATOR.Tests.BankTopology
{
	/// <summary>
	/// The floor limit group chosen on the firm category screen: the category keeps the group's code,
	/// which it saves, and keeps an empty code when the group is cleared.
	/// </summary>
	[TestFixture]
	public class FirmCategoryFloorLimitGroupTests
	{
		[Test]
		public void ChosenGroupIsKeptByItsCode()
		{
			RFirmCategory category = new RFirmCategory { New = true };
			category.PaySystem = "VISA";

			category.FloorLimitGroup = new RFloorLimitGroup("A1", "VISA") { New = true };
			Assert.AreEqual("A1", category.FloorLimitGroupCode);

			category.FloorLimitGroup = null;
			Assert.AreEqual(string.Empty, category.FloorLimitGroupCode);
		}
	}
}
