using System;
using NUnit.Framework;
using QUARATOR.Business.Errand;

namespace QUARATOR.Tests.Business.Errand
{
	/// <summary>
	/// A promo action keeps its numbers, dates and texts in the parameters' expressions, and a
	/// number or a date cleared clears no other kind of value.
	/// </summary>
	[TestFixture]
	public class ErrandParameterTests
	{
		[Test]
		public void NumberAndDateAreKeptInTheExpression()
		{
			var parameter = new RErrandParameter { Code = "$MINDPROMO" };
			Assert.IsTrue(parameter.IsEmptyExpression);

			parameter.ExpressionNumber = 1234.5m;
			Assert.AreEqual("1234.5", parameter.Expression);
			Assert.AreEqual(1234.5m, parameter.ExpressionNumber);
			Assert.IsNull(parameter.ExpressionDate);

			parameter.ExpressionDate = new DateTime(2024, 2, 29, 13, 5, 0);
			Assert.AreEqual(new DateTime(2024, 2, 29, 13, 5, 0), parameter.ExpressionDate);
			Assert.IsNull(parameter.ExpressionNumber);

			parameter.ExpressionDate = null;
			Assert.IsTrue(parameter.IsEmptyExpression);
		}

		[Test]
		public void ATextNumberOrDateCopiedThroughAllThreeViewsStays()
		{
			// A promo action's new category takes each value as text, number and date in turn.
			var source = new RErrandParameter { Code = "$MINDPROMO" };
			var copy = new RErrandParameter { Code = "$MINDPROMO" };
			foreach (string value in new[] { "Осенняя акция", "1234.5", "1,5", "2024-02-29 13:05:00" })
			{
				source.Expression = value;
				copy.Expression = source.Expression;
				copy.ExpressionNumber = source.ExpressionNumber;
				copy.ExpressionDate = source.ExpressionDate;
				Assert.AreEqual(value, copy.Expression);
			}
		}
	}
}
