using System;
using NUnit.Framework;
using QUARATOR.Business.Agree;
using QUARATOR.Business.Document;

namespace QUARATOR.Tests.Business.Document
{
	/// <summary>
	/// A trust's kind and properties: notarial or bank by the mark at position 2 (counted from 1) of its flags,
	/// the two property bits saved together in one number, and the default term of a new trust.
	/// </summary>
	[TestFixture]
	public class RTrustTests
	{
		[Test]
		public void NotarialMarkSitsAtSecondPositionOfTheFlags()
		{
			var trust = new RTrust(true);
			Assert.AreEqual(TrustType.BankTrust, trust.TrustType);

			trust.TrustType = TrustType.NotarialTrust;
			Assert.AreEqual(TrustType.NotarialTrust, trust.TrustType);
			Assert.AreEqual("N", trust.Flags.Substring(1, 1));

			trust.TrustType = TrustType.BankTrust;
			Assert.AreEqual(TrustType.BankTrust, trust.TrustType);
		}

		[Test]
		public void PropertyBitsAreSetAndClearedIndependently()
		{
			var trust = new RTrust(true);

			trust.IsInFavourOfThirdPartyTrust = true;
			trust.IsFinishesSimultaneouslyWithTrustedAgree = true;
			trust.IsInFavourOfThirdPartyTrust = false;

			Assert.IsFalse(trust.IsInFavourOfThirdPartyTrust);
			Assert.IsTrue(trust.IsFinishesSimultaneouslyWithTrustedAgree);
		}

		[Test]
		public void AnAgreementGivenToATrustIsTheOneReadBack()
		{
			var trust = new RTrust(true);
			var agreement = new RBaseAgree(true) { ID = 42 };

			trust.Agreement = agreement;

			Assert.AreSame(agreement, trust.Agreement);
			Assert.AreEqual(42, trust.AGID);
		}

		[Test]
		public void NewTrustRunsForAYearLessADay()
		{
			var trust = new RTrust(true);

			Assert.AreEqual(DateTime.Today, trust.StartDate);
			Assert.AreEqual(DateTime.Today.AddYears(1).AddDays(-1), trust.FinishDate);
		}
	}
}
