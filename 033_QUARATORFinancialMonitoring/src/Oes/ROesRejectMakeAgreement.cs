using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;


namespace QUARATOR.FinancialMonitoring.Oes
{
	/// <summary>
	///  Сообщение об отказе от заключения договора
	/// </summary>
	public class ROesRejectMakeAgreement : ROesRejectBase, IOesRejectMakeAgreement
	{

		#region Constructors

		/// <summary>
		/// <see cref="ROesRejectMakeAgreement"/>
		/// </summary>
		public ROesRejectMakeAgreement()
		{
		}

		/// <summary>
		/// <see cref="ROesRejectMakeAgreement"/>
		/// <param name="bNew"></param>
		/// </summary>
		public ROesRejectMakeAgreement(bool bNew) : base(bNew)
		{
		}


		#endregion

		#region Properties

		private RRejectMakeAgreementInfo m_RejectInfo;

		public RRejectMakeAgreementInfo RejectInfo
		{
			get
			{
				// Loads even on a new message; OnCreateOes assigns a fresh object first, so
				// creation never loads.
				if (m_RejectInfo == null)
				{
					m_RejectInfo = new RRejectMakeAgreementInfo(this);
					m_RejectInfo.Load();
				}
				return m_RejectInfo;
			}
			set
			{
				m_RejectInfo = value;
			}
		}

		public override bool NeedToSave
		{
			get
			{
				if (base.NeedToSave)
					return true;
				// Reading RejectInfo here may trigger a database load.
				if (RejectInfo.Changed)
					return true;
				return false;
			}
		}
		#endregion


		protected override void Initialize()
		{
			base.Initialize();
			SetTypeID(RObjectStandardTypes.OesRejectMakeAgreement);
		}

		/// <summary>
		/// Only calls the base; this type does not rebind RejectInfo.Oes after loading, unlike the
		/// other reject messages.
		/// </summary>
		protected override void VirtLoad(IRSaveProvider pConnection)
		{
			base.VirtLoad(pConnection);
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			base.VirtSave(pConnection);

			RejectInfo.Save(pConnection);
		}

		protected override void OnCreateOes()
		{
			base.OnCreateOes();
			// A new message gets fresh, unloaded details, so the lazy getter does not query the
			// database.
			RejectInfo = new RRejectMakeAgreementInfo(this);

		}

	}
}
