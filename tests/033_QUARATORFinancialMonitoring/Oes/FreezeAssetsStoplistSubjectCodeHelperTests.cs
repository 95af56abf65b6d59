/*
 * Tests RFreezeAssetsStoplistSubjectCodeHelper, which builds a subject's identification code as
 * underscore-separated tokens whose count depends on the freeze reason, then writes and reads
 * single tokens by 1-based position.
 */
using NUnit.Framework;
using QUARATOR.FinancialMonitoring.Oes;
using QUARATOR.FinancialMonitoring.Oes.Services;

namespace QUARATOR.Tests.FinancialMonitoring.Oes
{
	[TestFixture]
	public class FreezeAssetsStoplistSubjectCodeHelperTests
	{
		private readonly IFreezeAssetsStoplistSubjectCodeHelper helper = new RFreezeAssetsStoplistSubjectCodeHelper();

		[Test]
		public void CodeForDecisionReasonIsFilledTokenByToken()
		{
			string code;
			// InitIdCode gives an empty token template for the reason; each SetIdCodeToken returns
			// a new string, so the result has to be assigned back to code.
			helper.InitIdCode(FreezeAssetsReason.Reason2, out code);

			code = helper.SetIdCodeToken(code, "12", 1);
			// A numeric token is written as its digits, and GetIdCodeToken reads the same eight
			// digits back as a string.
			code = helper.SetIdCodeToken(code, 20240131, 2);
			code = helper.SetIdCodeToken(code, "A7", 3);

			Assert.AreEqual("12_20240131_A7", code);
			Assert.AreEqual("20240131", helper.GetIdCodeToken(code, 2));
		}

		[Test]
		public void TemplateLengthDependsOnReason()
		{
			string listCode, noReasonCode;
			helper.InitIdCode(FreezeAssetsReason.Reason1, out listCode);
			helper.InitIdCode(FreezeAssetsReason.NotSet, out noReasonCode);

			// Two tokens means one underscore in the template, while NotSet gives no template at
			// all.
			Assert.AreEqual(2, listCode.Split('_').Length);
			Assert.AreEqual(string.Empty, noReasonCode);
		}

		[Test]
		public void MissingTokenReadsEmptyAndNullValueClearsToken()
		{
			Assert.AreEqual(string.Empty, helper.GetIdCodeToken("12_A7", 3));
			// Position 3 does not exist in a two-token code and reads empty; setting position 2 to
			// null empties that token but keeps its separator, giving 12_.
			Assert.AreEqual("12_", helper.SetIdCodeToken("12_A7", null, 2));
		}
	}
}
