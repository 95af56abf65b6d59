using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;


namespace QUARATOR.FinancialMonitoring.Oes
{
	/// <summary>
	///   Сообщение о расторжении договора
	/// </summary>
	public class ROesTerminateAgreement : ROesRejectBase, IOesTerminateAgreement
	{
		#region Constructors

		/// <summary>
		/// <see cref="ROesTerminateAgreement"/>
		/// </summary>
		public ROesTerminateAgreement()
		{
		}

		/// <summary>
		/// <see cref="ROesTerminateAgreement"/>
		/// <param name="bNew"></param>
		/// </summary>
		public ROesTerminateAgreement(bool bNew) : base(bNew)
		{
		}


		#endregion

		#region Properties

		private RTerminateAgreementInfo m_RejectInfo;
		public RTerminateAgreementInfo RejectInfo
		{
			get
			{
				if (m_RejectInfo == null)
				{
					// Loads even on a new message; OnCreateOes assigns a fresh object first, so
					// creation never loads.
					m_RejectInfo = new RTerminateAgreementInfo(this);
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
				if (RejectInfo.Changed)
					return true;
				return false;
			}
		}

		#endregion


		protected override void Initialize()
		{
			base.Initialize();
			SetTypeID(RObjectStandardTypes.OesTerminateAgreement);
		}

		protected override void VirtLoad(IRSaveProvider pConnection)
		{
			base.VirtLoad(pConnection);
			// Rebinds the details to this instance after loading; the first access here may load
			// them.
			RejectInfo.Oes = this;
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			base.VirtSave(pConnection);

			RejectInfo.Save(pConnection);
		}

		protected override void OnCreateOes()
		{
			base.OnCreateOes();
			// Assigned on creation so the lazy getter does not query the database for a new
			// message.
			RejectInfo = new RTerminateAgreementInfo(this);
		}
	}
}
