/*
 * Reads, replaces and creates identifier codes made of underscore-separated tokens whose positions
 * count from 1. InitIdCode gives an empty template whose number of tokens depends on the reason.
 */
using System;
using System.Linq;

namespace QUARATOR.FinancialMonitoring.Oes.Services
{
    public class RFreezeAssetsStoplistSubjectCodeHelper : IFreezeAssetsStoplistSubjectCodeHelper
	{
		public RFreezeAssetsStoplistSubjectCodeHelper()
		{
		}

		public string GetIdCodeToken(string sIdCode, int nPosition)
		{
			string[] arTokens = sIdCode.Split('_');
			string sToken = String.Empty;
			// For example, "A_B" with position 2 gives "B", and position 3 gives an empty string.
			if (arTokens.Count() >= nPosition)
			{
				sToken = arTokens[nPosition - 1];
			}
			return sToken;
		}

		public string SetIdCodeToken(string sIdCodeCurrent, object tokenValue, int nPosition)
		{
			string[] arTokens = sIdCodeCurrent.Split('_');
			// There is no bounds check here. A null value becomes an empty token once joined, so
			// "X_" with 5 at position 2 gives "X_5".
			arTokens[nPosition - 1] = tokenValue == null ? null : tokenValue.ToString();
			return string.Join("_", arTokens);
		}

		public void InitIdCode(FreezeAssetsReason reason, out string sIdCode)
		{
			switch (reason)
			{
				case FreezeAssetsReason.Reason2:
					// The template has as many separators as the reason needs tokens minus one:
					// three for Reason2, two for Reason1.
					sIdCode = "__";
					break;
				case FreezeAssetsReason.Reason1:
					sIdCode = "_";
					break;
				default:
					sIdCode = "";
					break;
			}
		}

	}
}
