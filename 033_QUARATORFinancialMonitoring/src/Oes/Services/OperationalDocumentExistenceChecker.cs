/*
 * Reports whether table n02 holds exactly one row whose n02seid equals the given identifier, using
 * a COUNT query run through a provider taken from the environment's pool.
 */
using System;
using QUARATOR.Common;

namespace QUARATOR.FinancialMonitoring.Oes.Services
{
	public class OperationalDocumentExistenceChecker
	{
		public bool CheckExistence(decimal nOperationalDocumentID)
		{
			bool bResult = false;
			RBaseCommand cheackForLinking = new RBaseCommand(
				@"SELECT COUNT(1) as cnt FROM n02 WHERE n02seid = :nSEID");
			// An identifier of 0 skips the query, so the result stays false.
			if (nOperationalDocumentID != 0)
			{
				cheackForLinking.Parameters.Add("nSEID", nOperationalDocumentID);				
				using (var provider = REnvironment.Current.SaveProviderPool.GetProvider())
				using (var drCount = provider.ExecuteReader(cheackForLinking.SQL, cheackForLinking.Parameters))
				{
					while (drCount.Read())
					{
						// Only the first row is read, and a count of 0 or of 2 and more gives
						// false.
						bResult = Convert.ToInt32(drCount["CNT"]) == 1;
						break;
					}
				}
			}

			return bResult;
		}
	}
}
