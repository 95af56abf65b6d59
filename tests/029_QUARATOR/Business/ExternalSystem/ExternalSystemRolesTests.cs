using NUnit.Framework;
using QUARATOR.Business.ExternalSystem;

namespace QUARATOR.Tests.Business.ExternalSystem
{
	/// <summary>
	/// The roles of an external system, as the external system screen sets them: each role is a
	/// position of one flag string, so setting or clearing one leaves the others as they are.
	/// </summary>
	[TestFixture]
	public class ExternalSystemRolesTests
	{
		private static RExternalSystem NewSystem()
		{
			return new RExternalSystem { New = true };
		}

		[Test]
		public void EachRoleKeepsItsOwnPosition()
		{
			RExternalSystem system = NewSystem();

			system.IsTellersSystem = true;

			Assert.IsTrue(system.IsTellersSystem);
			Assert.IsFalse(system.IsProvider);
			Assert.IsFalse(system.IsInterBankingFCS);
			Assert.IsFalse(system.IsExternalSystem);
		}

		[Test]
		public void ClearingOneRoleLeavesTheOthers()
		{
			RExternalSystem system = NewSystem();
			system.IsProvider = true;
			system.IsInterBankingFCS = true;

			system.IsProvider = false;

			Assert.IsFalse(system.IsProvider);
			Assert.IsTrue(system.IsInterBankingFCS);
		}
	}
}
