using System.Collections.Generic;
using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;


namespace QUARATOR.FinancialMonitoring.Oes
{
	/// <summary>
	///   Сообщение об отказе от выполнения операции
	/// </summary>
	public class ROesRejectPerformOperation : ROesRejectBase, IOesRejectPerformOperation
	{
		#region Constructors

		/// <summary>
		/// <see cref="ROesRejectPerformOperation"/>
		/// </summary>
		public ROesRejectPerformOperation()
		{
		}

		/// <summary>
		/// <see cref="ROesRejectPerformOperation"/>
		/// <param name="bNew"></param>
		/// </summary>
		public ROesRejectPerformOperation(bool bNew) : base(bNew)
		{
		}


		#endregion

		#region Properties

		private RRejectPerformOperationInfo m_RejectInfo;

		public RRejectPerformOperationInfo RejectInfo
		{
			get
			{
				if (m_RejectInfo == null)
				{
					// The lazy getter loads even for a new message unless OnCreateOes has already
					// assigned the details.
					m_RejectInfo = new RRejectPerformOperationInfo(this);
					m_RejectInfo.Load();
				}
				return m_RejectInfo;
			}
			set
			{
				m_RejectInfo = value;
			}
		}

		private RSuspectOperationCodeCollection m_SuspectCodesInner;

		private RSuspectOperationCodeCollection SuspectCodesInner
		{
			get
			{
				// The codes are loaded on first access, so LoadByOperationalDocumentID works on a
				// collection that has already loaded once.
				if (m_SuspectCodesInner == null)
				{
					RSuspectOperationCodeCollection res = new RSuspectOperationCodeCollection(this);
					res.Load();
					m_SuspectCodesInner = res;
				}
				return m_SuspectCodesInner;
			}
		}

		public List<ISuspectOperationRefCode> SuspectCodes
		{
			get
			{
				return SuspectCodesInner.SuspectCodes;
			}
			set { SuspectCodesInner.SuspectCodes = value; }
		}

		public List<IUnusualOperationRefCode> UnusualCodes
		{
			get { return SuspectCodesInner.UnusualCodes; }
			set { SuspectCodesInner.UnusualCodes = value; }
		}

		public List<ISuspectOperationRefBankCriteria> BankCriterias
		{
			get { return SuspectCodesInner.BankCriterias; }
			set { SuspectCodesInner.BankCriterias = value; }
		}

		public override bool NeedToSave
		{
			get
			{
				if (base.NeedToSave)
					return true;
				if (RejectInfo.Changed)
					return true;
				// Reaching this check always creates and loads the collection, since the getter
				// never returns null.
				if (SuspectCodesInner != null && SuspectCodesInner.Changed)
					return true;
				return false;
			}
		}
		#endregion

		/// <summary>
		/// Refills the codes from the operational document with the given ID instead of from this
		/// message.
		/// </summary>
		public void LoadSuspectCodes(decimal nOperationalDocumentID)
		{
			SuspectCodesInner.LoadByOperationalDocumentID(nOperationalDocumentID);
		}

		protected override void Initialize()
		{
			base.Initialize();
			SetTypeID(RObjectStandardTypes.OesRejectPerformOperation);
		}

		protected override void VirtLoad(IRSaveProvider pConnection)
		{
			base.VirtLoad(pConnection);
			// Rebinds the details to this instance after loading; reading RejectInfo here may also
			// load them.
			RejectInfo.Oes = this;
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			base.VirtSave(pConnection);

			RejectInfo.Save(pConnection);
			// The details are saved before the codes, both after the base message record.
			SuspectCodesInner.Save(pConnection);
		}

		protected override void OnCreateOes()
		{
			base.OnCreateOes();
			// Assigned on creation so that a new message never loads its details from the
			// database.
			RejectInfo = new RRejectPerformOperationInfo(this);
		}
	}
}
