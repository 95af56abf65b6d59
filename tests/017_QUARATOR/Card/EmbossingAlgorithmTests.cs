using NUnit.Framework;
using QUARATOR.Card;
using QUARATOR.Card.Model.Implementation;

namespace QUARATOR.Tests.Card
{
	/// <summary>
	/// A card range keeps its embossing rules as one string ("A" and the language ban, then one
	/// four-digit rule per name part); the range editor reads and writes it through EmbossingAlgorithm.
	/// </summary>
	[TestFixture]
	public class EmbossingAlgorithmTests
	{
		[Test]
		public void StoredStringIsReadAndWrittenBackUnchanged()
		{
			var algorithm = new EmbossingAlgorithm("A2,1012,0120");

			Assert.AreEqual(EmbossingNameLanguageBans.NoEnglish, algorithm.LanguageBan);
			Assert.AreEqual(2, algorithm.NameAlgorithms.Count);
			EmbossingNameAlgorithm first = algorithm.NameAlgorithms[0];
			Assert.IsTrue(first.IsTreatmentUsed);
			Assert.IsFalse(first.IsFranchTranslationRequired);
			Assert.AreEqual(EmbossingNameAlgorithms.ShortName, first.FirstNameAlgorithm);
			Assert.AreEqual(EmbossingNameAlgorithms.FullName, first.MiddleNameAlgorithm);
			Assert.AreEqual(EmbossingNameAlgorithms.FullName, algorithm.NameAlgorithms[1].FirstNameAlgorithm);
			Assert.AreEqual(EmbossingNameAlgorithms.NoneEmbossing, algorithm.NameAlgorithms[1].MiddleNameAlgorithm);

			Assert.AreEqual("A2,1012,0120", algorithm.ToString());
		}

		[Test]
		public void MalformedPartsAreDropped()
		{
			var algorithm = new EmbossingAlgorithm("A12,101,1111,22222");

			Assert.AreEqual(EmbossingNameLanguageBans.None, algorithm.LanguageBan);
			Assert.AreEqual(1, algorithm.NameAlgorithms.Count);
			Assert.AreEqual("A0,1111", algorithm.ToString());
		}

		[Test]
		public void EmptyStringGivesNoBanAndNoRules()
		{
			var algorithm = new EmbossingAlgorithm(string.Empty);

			Assert.AreEqual("A0", algorithm.ToString());
		}
	}
}
