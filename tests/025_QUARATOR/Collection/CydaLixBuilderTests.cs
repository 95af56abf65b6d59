/*
 * Checks that an empty parameter collection can be cleared, and that a list of only NULLs becomes
 * an IS NULL test.
 */
using NUnit.Framework;
using QUARATOR.Collection.Builder;

namespace QUARATOR.Tests.Framework.Collection
{
	[TestFixture]
	public class CydaLixBuilderTests
	{
		[Test]
		public void ParametersCanBeCleared()
		{
			var parameters = new CydaLixParameterCollection();

			Assert.DoesNotThrow(() => parameters.Clear());
		}

		[Test]
		public void AListOfOnlyNullsIsAnIsNullTest()
		{
			var condition = new RConditionExpression
			{
				LeftExpression = new RStringExpression("A01"),
				RightExpression = new RStringExpression("(NULL, NULL)")
			};

			string text = condition.GetText(new CydaLixQuery(null), new CydaLixParameterCollection(), false);

			// Runs of whitespace are collapsed to one space, so only the words and brackets are
			// compared.
			Assert.AreEqual("(A01 IS NULL )", System.Text.RegularExpressions.Regex.Replace(text.Trim(), @"\s+", " "));
		}
	}
}
