/*
 * Checks RExternalSystemCollection.GetLoadingFlag, which turns a set of role flags into a
 * fifteen-character filter string.
 */
using NUnit.Framework;
using QUARATOR.Business.ExternalSystem;

namespace QUARATOR.Tests.Business.ExternalSystem
{
	/// <summary>
	/// The filter string that the external systems list sends to the database: one position a
	/// role, '1' where the role is asked for and '2' (any) elsewhere.
	/// </summary>
	[TestFixture]
	public class ExternalSystemLoadingFlagTests
	{
		[Test]
		public void EachRoleSetsItsOwnPosition()
		{
			// Each role puts its '1' at a fixed position. Authorization agents take the second
			// character, clearing the third, settlement the fourth and issuer authorization the
			// fifth. Registration authorization takes the seventh, external system the ninth and
			// teller system the twelfth. Every other position stays '2' in all these cases.
			Assert.AreEqual("212222222222222", RExternalSystemCollection.GetLoadingFlag(ExternalSystemObjectFlags.AUTHORIZATION_AGENTS));
			Assert.AreEqual("221222222222222", RExternalSystemCollection.GetLoadingFlag(ExternalSystemObjectFlags.CLEARING_AGENTS));
			Assert.AreEqual("222122222222222", RExternalSystemCollection.GetLoadingFlag(ExternalSystemObjectFlags.SETTLEMENT_AGENTS));
			Assert.AreEqual("222212222222222", RExternalSystemCollection.GetLoadingFlag(ExternalSystemObjectFlags.ISSUER_AUTH_AGENTS));
			Assert.AreEqual("222222122222222", RExternalSystemCollection.GetLoadingFlag(ExternalSystemObjectFlags.REG_AUTH_AGENTS));
			Assert.AreEqual("222222221222222", RExternalSystemCollection.GetLoadingFlag(ExternalSystemObjectFlags.EXTERNAL_SYSTEM));
			Assert.AreEqual("222222222221222", RExternalSystemCollection.GetLoadingFlag(ExternalSystemObjectFlags.TELLER_SYSTEM));
		}

		[Test]
		public void CombinedRolesSetAllTheirPositions()
		{
			// Roles combined with | set each of their positions, here the second and the ninth.
			Assert.AreEqual("212222221222222", RExternalSystemCollection.GetLoadingFlag(
				ExternalSystemObjectFlags.AUTHORIZATION_AGENTS | ExternalSystemObjectFlags.EXTERNAL_SYSTEM));
		}

		[Test]
		public void TheWholeListFiltersNoRole()
		{
			// Extended gives all '2's, so no role narrows the list.
			Assert.AreEqual("222222222222222", RExternalSystemCollection.GetLoadingFlag(ExternalSystemObjectFlags.Extended));
		}
	}
}
