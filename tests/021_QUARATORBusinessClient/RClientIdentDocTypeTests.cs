using NUnit.Framework;
using QUARATOR.Business.Client;

namespace QUARATOR.Tests.Business.Client
{
	/// <summary>
	/// The rules that a document type gives for checking a document's series and number.
	/// </summary>
	[TestFixture]
	public class RClientIdentDocTypeTests
	{
		[Test]
		public void ChangedPatternsCheckSeriesAndNumberFromThen()
		{
			var type = new RClientIdentDocType(true) { SerialValidationRegex = @"^\d{2}$", NumberValidationRegex = @"^\d{6}$" };
			Assert.IsFalse(type.SerialValidationRegexExpression.IsMatch("1234"));
			Assert.IsFalse(type.NumberValidationRegexExpression.IsMatch("1234"));

			type.SerialValidationRegex = @"^\d{4}$";
			type.NumberValidationRegex = @"^\d{4}$";

			Assert.IsTrue(type.SerialValidationRegexExpression.IsMatch("1234"));
			Assert.IsTrue(type.NumberValidationRegexExpression.IsMatch("1234"));
		}
	}
}
