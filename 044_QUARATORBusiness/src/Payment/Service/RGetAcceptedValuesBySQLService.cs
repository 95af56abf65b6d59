using QUARATOR.Common;

namespace QUARATOR.Business.Payment.Service
{
	/// <summary>
	/// Reads the list that a parameter's SQL text gives (first column TEXT, second CODE); the text
	/// is passed as a value and run on the server.
	/// </summary>
	[RReadCollectionAttribute("LEGAL_PAYMENT.Parameters_GetValuesBySQL", Method = RReadMethod.Default)]
	internal class RGetAcceptedValuesBySQLService : RCollectionServiceAdapter
	{
		private readonly string sSql;

		public RGetAcceptedValuesBySQLService(string p_sSql)
		{
			sSql = p_sSql;
		}

		[RServicePropertyAttribute("p_sSQL")]
		public string Sql
		{
			get { return sSql; }
		}
	}
}
