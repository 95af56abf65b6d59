/*
 * Checks that a suspect-operation code collection gives a null main code when its only code has
 * nothing set but its ID, with the reference list placed in a private static field.
 */
using System.Collections.Generic;
using System.Reflection;
using NUnit.Framework;
using QUARATOR.FinancialMonitoring.Oes;

namespace QUARATOR.Tests.FinancialMonitoring.Oes
{
	[TestFixture]
	public class RSuspectOperationCodeCollectionTests
	{
		// The list of suspect operation codes comes from the bank's reference; here it is given.
		private static readonly FieldInfo ReferenceCodes =
			typeof(SuspectOperationCodesReference).GetField("m_SuspectOperationCodes", BindingFlags.Static | BindingFlags.NonPublic);

		[Test]
		public void MainCodeIsNullWhenNoCodeIsMain()
		{
			var code = new RSuspectOperationRefCode { New = true, CodeID = 1 };
			ReferenceCodes.SetValue(null, new List<ISuspectOperationRefCode> { code });
			try
			{
				var codes = new RSuspectOperationCodeCollection(null);
				codes.SuspectCodes = new List<ISuspectOperationRefCode> { code };

				Assert.IsNull(codes.MainCode);
			}
			finally
			{
				// The static field outlives the test, so it is reset to null even when the
				// assertion fails.
				ReferenceCodes.SetValue(null, null);
			}
		}
	}
}
