using System.Linq;
using NUnit.Framework;
using QUARATOR.Core;
using QUARATOR.FinancialMonitoring.Oes;

namespace QUARATOR.Tests.FinancialMonitoring.Oes
{
	/// <summary>
	/// The member kinds that the screens of a report to the financial monitoring offer: the sources
	/// of a member's data, which the suspect operation's member editor sets itself, are not offered.
	/// </summary>
	[TestFixture]
	public class OesMemberTypeListTests
	{
		[Test]
		public void TheScreensOfferOnlyTheMembersKinds()
		{
			Assert.AreEqual(
				new[] { OesMemberType.NotSet, OesMemberType.Legal, OesMemberType.Natural, OesMemberType.NaturalEntrepreneur, OesMemberType.UnknownTypeMember },
				EnumUtility.GetDictionary<OesMemberType>(false).Keys.ToArray());
		}
	}
}
