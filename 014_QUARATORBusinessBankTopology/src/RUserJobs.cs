using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
	/// <summary>
	/// Назначения работнику должностей.
	/// </summary>
	[RReadCollection("REGSUBJ.GetUserJobs", ThisOnly = true)]
	internal class RUserJobs : RBaseObjectCollection<RUserJob>
	{

		/// <summary>
		/// The user ID is passed to the procedure as p_nMBID.
		/// </summary>
		public RUserJobs(decimal userID)
		{
			MBID = userID;
		}

		/// <summary>
		/// Код работника, должности которого нужно получить.
		/// </summary>
		[RServiceProperty("p_nMBID")]
		private decimal MBID { get; set; }
	}
}
