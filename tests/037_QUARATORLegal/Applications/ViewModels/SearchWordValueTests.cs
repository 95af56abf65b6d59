using NUnit.Framework;
using QUARATOR.Legal.Applications.ViewModels;

namespace QUARATOR.Tests.Legal.Applications.ViewModels
{
	/// <summary>
	/// The search of the kinds of activity (OKVED): what the user typed is taken for a code or for
	/// words of a description, and a classifier item is then matched accordingly.
	/// </summary>
	[TestFixture]
	public class SearchWordValueTests
	{
		[TearDown]
		public void ClearSearch()
		{
			SearchWordValue.Value = null;
			SearchWordValue.Param = 0;
		}

		/// <summary>
		/// Two digits, then at most two groups of one or two digits, is a code; anything else is a
		/// description, and nothing typed is no search.
		/// </summary>
		[Test]
		public void TypedTextIsACodeOnlyInTheCodesShape()
		{
			foreach (string code in new[] { "01", "01.1", "01.11", "01.11.1", "01.11.11" })
				Assert.AreEqual(2m, SearchWordValue.FlagParameter2(code), code);
			foreach (string words in new[] { "1", "011", "01.", "01.111", "01.11.111", "01.11.11.1", "торговля" })
				Assert.AreEqual(1m, SearchWordValue.FlagParameter2(words), words);
			Assert.AreEqual(0m, SearchWordValue.FlagParameter2(""));
		}

		/// <summary>
		/// A description matches any item holding the words in any case; a code matches only the
		/// item with that very code.
		/// </summary>
		[Test]
		public void DescriptionMatchesWordsInAnyCaseAndCodeOnlyExactly()
		{
			SearchWordValue.Value = "торговля";
			SearchWordValue.Param = SearchWordValue.FlagParameter2(SearchWordValue.Value);
			Assert.AreEqual(1m, SearchWordValue.FlagParameter3("Оптовая ТОРГОВЛЯ топливом"));
			Assert.AreEqual(2m, SearchWordValue.FlagParameter3("Розничная продажа"));

			SearchWordValue.Value = "01.11";
			SearchWordValue.Param = SearchWordValue.FlagParameter2(SearchWordValue.Value);
			Assert.AreEqual(1m, SearchWordValue.FlagParameter3("01.11"));
			Assert.AreEqual(2m, SearchWordValue.FlagParameter3("01.11.1"));
		}
	}
}
