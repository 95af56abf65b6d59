/*
 * Checks that a name is found in a semicolon-separated NAME=value string even when it is not the
 * first entry, and that an absent name is reported missing.
 */
using NUnit.Framework;
using QUARATOR.Common;

namespace QUARATOR.Tests.Framework.Common
{
	[TestFixture]
	public class ParameterExtTests
	{
		[Test]
		public void ParameterIsFoundAfterOtherParametersOfTheString()
		{
			Assert.IsTrue(ParameterExt.ParametrExistInParametersString("DATE^R=20240131;ACCOUNT=40817", "ACCOUNT"));
			Assert.IsFalse(ParameterExt.ParametrExistInParametersString("DATE^R=20240131;ACCOUNT=40817", "CLIENT"));
		}
	}
}
