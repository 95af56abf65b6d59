using System;
using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;


namespace QUARATOR.FinancialMonitoring.Oes
{
	/// <summary>
	/// Сообщение о результатах проверки по субъекту, в отношении которого приняты решения о замораживании (блокировании) денежных средств или иного имущества
	/// </summary>
	public class ROesFreezeInspectionResults : ROesBase, IOesFreezeInspectionResults
	{

		#region Constructors

		/// <summary>
		/// <see cref="ROesFreezeInspectionResults"/>
		/// </summary>
		public ROesFreezeInspectionResults()
		{
			// Each message type has its own version; this one is fixed for freeze check results.
			Version = _sVersion;
		}

		/// <summary>
		/// <see cref="ROesFreezeInspectionResults"/>
		/// <param name="bNew"></param>
		/// </summary>
		public ROesFreezeInspectionResults(bool bNew) : base(bNew)
		{
			Version = _sVersion;
		}


		#endregion

		#region Properties
		private RFreezeInspectionResultsInfo m_FreezeInspectionResultsInfo;

		public RFreezeInspectionResultsInfo FreezeInspectionResultsInfo
		{
			get
			{
				// The first read loads the details; for a new message OnCreateOes assigns them
				// first, so no load runs.
				if (m_FreezeInspectionResultsInfo == null)
				{
					m_FreezeInspectionResultsInfo = new RFreezeInspectionResultsInfo(this);
					m_FreezeInspectionResultsInfo.Load();
				}
				return m_FreezeInspectionResultsInfo;
			}
			set
			{
				m_FreezeInspectionResultsInfo = value;
			}
		}



		public override bool NeedToSave
		{
			get
			{
				if (base.NeedToSave)
					return true;
				// Reading the property may trigger a database load.
				if (FreezeInspectionResultsInfo.Changed)
					return true;
				return false;
			}
		}
		#endregion


		protected override void Initialize()
		{
			base.Initialize();
			SetTypeID(RObjectStandardTypes.OesFreezeInspectionResults);
		}

		protected override void OnCreateOes()
		{
			base.OnCreateOes();
			// Fresh details on creation keep the lazy getter from querying the database.
			FreezeInspectionResultsInfo = new RFreezeInspectionResultsInfo(this);
		}

		/// <summary>
		/// Метод сайвинга
		/// </summary>
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// Only the details are saved here; members are left to the base save.
			base.VirtSave(pConnection);
			
			FreezeInspectionResultsInfo.Save(pConnection);
		}

		/// <summary>
		/// Версия сообщения
		/// </summary>
		private static string _sVersion = "9";
	}

}
