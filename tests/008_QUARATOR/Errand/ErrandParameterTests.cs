using System;
using NUnit.Framework;
using QUARATOR.Business.Errand;

namespace QUARATOR.Tests.Business.Errand
{
	/// <summary>
	/// A promo action keeps its numbers, dates and texts in the parameters' expressions.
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

			parameter.ExpressionNumber = null;
			Assert.IsTrue(parameter.IsEmptyExpression);
		}
	}
}
