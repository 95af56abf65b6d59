/*
 * Assigns a job to a worker as a pair of user ID and job ID, saved and deleted through the REGSUBJ
 * procedures named on the class, with New sent as p_nNew. Both getters call CheckLoad first, and
 * the setters are private, so the IDs come from the constructor or from loading.
 */
using QUARATOR.Business.Core;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{	
	//=============================================================
	// Назначение работнику должности.
	//=============================================================
	[RSavedProcedure("REGSUBJ.UserJob_Save", AutoAddErrorParam = true, CallLoad = false)]
	[RDeleteProcedure("REGSUBJ.UserJob_Delete", AutoAddErrorParam = false)]
	[RSavedClassProperty("", "p_nNew", "New")]
	internal class RUserJob : RBaseObject
	{
		// Код работника, которому назначается должность.
		private decimal m_nUserID;

		// Код назначаемой должности.
		private decimal m_nJobID;
	
		public RUserJob()
		{
		}
	
		/// <summary>
		/// Lets a caller mark the assignment as new or existing, which sets the p_nNew value sent
		/// on save.
		/// </summary>
		public RUserJob(bool bNew) : this()
		{
			base.New = bNew;
		}

		public RUserJob(decimal userID, decimal jobID)
		{
			m_nJobID = jobID;
			m_nUserID = userID;
		}

		// Получить код работника, которому назначается должность.
		[RSavedProperty("t23emid", "p_nEMID", DeleteName = "p_nEMID")]
		public decimal UserID
		{
			get
			{
				this.CheckLoad();
				return m_nUserID;
			}
			private set
			{
				m_nUserID = value;
			}
		}


		// Получить код назначаемой должности.
		[RSavedProperty("t23tjob", "p_nTJOB", DeleteName = "p_nTJOB")]
		public decimal JobID
		{
			get
			{
				this.CheckLoad();
				return m_nJobID;
			}
			private set
			{
				m_nJobID = value;
			}
		}
	}
}
