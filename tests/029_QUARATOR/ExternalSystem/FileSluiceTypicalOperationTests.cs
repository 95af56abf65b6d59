using NUnit.Framework;
using QUARATOR.Business.TypeManager;
using QUARATOR.ExternalSystem;

namespace QUARATOR.Tests.ExternalSystem
{
	/// <summary>
	/// A sluice's link to a typical operation keeps the sluice and the operation assigned to it,
	/// instead of looking them up again by their IDs.
	/// </summary>
	[TestFixture]
	public class FileSluiceTypicalOperationTests
	{
		[Test]
		public void AnUnsavedSluiceAssignedStaysOnTheLink()
		{
			RFileSluiceTypicalOperation link = new RFileSluiceTypicalOperation { New = true };
			RFileSluiceSetting sluice = new RFileSluiceSetting(true);

			link.Sluice = sluice;

			Assert.AreSame(sluice, link.Sluice);
		}

		[Test]
		public void AnOperationAssignedStaysOnTheLink()
		{
			RFileSluiceTypicalOperation link = new RFileSluiceTypicalOperation { New = true };
			RTypicalOperation operation = new RTypicalOperation(17, true);

			link.TypicalOperation = operation;

			Assert.AreSame(operation, link.TypicalOperation);
		}
	}
}
