using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using QUARATOR.Business.Client;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;

namespace QUARATOR.FinancialMonitoring.Oes
{
	/// <summary>
	/// Базовая версия сообщения о подозрительной операции
	/// </summary>
	public class ROesSuspectOperation : ROesBase, IOesSuspectOperation
	{
		#region Constructors

		/// <summary>
		/// <see cref="ROesSuspectOperation"/>
		/// </summary>
		public ROesSuspectOperation()
		{
			// Stamps the message format version; every constructor sets it, so the base
			// constructors never leave it unset.
			Version = _sVersion;
		}

		/// <summary>
		/// <see cref="ROesSuspectOperation"/>
		/// </summary>
		/// <param name="bNew"></param>
		public ROesSuspectOperation(bool bNew) : base(bNew)
		{
			Version = _sVersion;
		}

		#endregion

		#region Properties

		private RSuspectOperationInfo m_SuspectOpeartionInfo;
		public RSuspectOperationInfo SuspectOperationInfo
		{
			get
			{
				// Locked so two threads reading at once cannot each create and load their own
				// details object.
				lock (SyncObject)
				{
					if (m_SuspectOpeartionInfo == null)
					{
						m_SuspectOpeartionInfo = new RSuspectOperationInfo(this);
						// A new message has no stored details yet, so loading is skipped and an
						// empty object is kept.
						if (!New)
						{
							m_SuspectOpeartionInfo.Load();
						}
					}
				}
				return m_SuspectOpeartionInfo;
			}

			set
			{
				m_SuspectOpeartionInfo = value;
				RaisePropertyChanged(() => SuspectOperationInfo);
			}
		}

		/// <summary>
		/// Обозначение признака того, что сообщение сформировано вручную
		/// </summary>
		public bool IsHandMade
		{
			get
			{
				return SuspectOperationInfo.IsHandMade;
			}
			set
			{
				// Compares first so that setting the same value does not rebuild the participants
				// or raise a change notice.
				if (IsHandMade != value)
				{
					SuspectOperationInfo.IsHandMade = value;
					// Called with false: on switching off, the existing participants are marked
					// deleted and the role slots cleared.
					OnHandMadeChanged(false);
					RaisePropertyChanged(() => IsHandMade);
				}
			}
		}

		private void CreateNewClientFor(ROesMemberBase member)
		{

			// The client comes from the business object factory and is flagged new, so it is saved
			// as a new record with the member.
			var newClient = (IClient)RBusinessObjectFactory.Current.CreateObject(RObjectStandardTypes.RegisteredClient);
			newClient.New = true;
			member.Client = newClient;
		}

		private ROesMemberBase CreateNewHandMadeMember()
		{
			// Every hand-made member is added to Members here; callers only assign it to a role.
			ROesMemberBase newMember = new ROesMemberBase(true);
			CreateNewClientFor(newMember);
			newMember.BeneficiaryIdentificationSign = OesOperationBeneficiarySign.IdentificationComplete;
			newMember.CardParams = OesOperationMemberCardSign.NoCard;
			newMember.IsCanModifyClient = true;
			Members.Add(newMember);
			return newMember;
		}

		/// <summary>
		/// Touching each lazy property forces details, codes and the payer's client to load now
		/// instead of on first use.
		/// </summary>
		protected override void VirtFullLoad()
		{
			base.VirtFullLoad();
			var tmp = SuspectOperationInfo;
			var tmpSC = SuspectCodes;
			ROesMemberBase CurrClient = Payer;
			if (CurrClient != null)
			{
				var tmpClient = CurrClient.Client;
			}
		}
		protected override void VirtLoad(IDataRecord rec)
		{
			base.VirtLoad(rec);

			if (!New)
			{
				// A stored hand-made message gets its missing participants and editable clients
				// rebuilt after loading.
				if (IsHandMade)
				{
					OnHandMadeChanged(true);
				}
			}
		}

		/// <summary>
		/// <param name="onLoading">если <see langword="true"/>, то сообщения был загружен из базы данных</param>
		/// </summary>
		private void OnHandMadeChanged(bool onLoading)
		{
			// Only a user switching hand-made off clears participants; loading never removes
			// anything.
			if (!IsHandMade && !onLoading)
			{
				foreach (var member in Members)
				{
					member.Deleted = true;
				}

				Payer = null;
				PayerRepresentative = null;
				ReceiverRepresentative = null;
				Receiver = null;
				ChargePerson = null;
			}

			if (IsHandMade)
			{
				var payer = Payer;
				if (payer == null)
				{
					// Payer and receiver are created live, while the representatives and charge
					// person start marked deleted, so they are not saved unless taken into use.
					payer = CreateNewHandMadeMember();
					Payer = payer;
				}
				if (payer.Client == null)
				{
					CreateNewClientFor(payer);
				}
				// Set on existing members too, so participants loaded from the database also
				// become editable.
				payer.IsCanModifyClient = true;

				var payerRepr = PayerRepresentative;
				if (payerRepr == null)
				{
					payerRepr = CreateNewHandMadeMember();
					payerRepr.Deleted = true;
					PayerRepresentative = payerRepr;
				}
				if (payerRepr.Client == null)
				{
					CreateNewClientFor(payerRepr);
				}
				payerRepr.IsCanModifyClient = true;

				var receiverRepr = ReceiverRepresentative;
				if (receiverRepr == null)
				{
					receiverRepr = CreateNewHandMadeMember();
					receiverRepr.Deleted = true;
					ReceiverRepresentative = receiverRepr;
				}
				if (receiverRepr.Client == null)
				{
					CreateNewClientFor(receiverRepr);
				}
				receiverRepr.IsCanModifyClient = true;

				var receiver = Receiver;
				if (receiver == null)
				{
					receiver = CreateNewHandMadeMember();
					Receiver = receiver;
				}
				if (receiver.Client == null)
				{
					CreateNewClientFor(receiver);
				}
				receiver.IsCanModifyClient = true;

				var chargePerson = ChargePerson;
				if (chargePerson == null)
				{
					chargePerson = CreateNewHandMadeMember();
					chargePerson.Deleted = true;
					ChargePerson = chargePerson;
				}
				if (chargePerson.Client == null)
				{
					CreateNewClientFor(chargePerson);
				}
				chargePerson.IsCanModifyClient = true;
			}
		}

		private RSuspectOperationCodeCollection m_SuspectCodesInner;
		private RSuspectOperationCodeCollection SuspectCodesInner
		{
			get
			{
				// Codes always load on first access, even for a new message; this getter is not
				// locked.
				if (m_SuspectCodesInner == null)
				{
					RSuspectOperationCodeCollection res = new RSuspectOperationCodeCollection(this);
					res.Load();
					m_SuspectCodesInner = res;
				}
				return m_SuspectCodesInner;
			}
		}
		
		public ISuspectOperationRefCode MainCode
		{
			get { return SuspectCodesInner.MainCode; }
			// A null main code is ignored, so once set the main code cannot be cleared through
			// this property.
			set { if (value != null) SuspectCodesInner.MainCode = value; }
		}

		public List<ISuspectOperationRefCode> AdditionalSuspectCodes
		{
			get { return SuspectCodesInner.AdditionalSuspectCodes; }
			set { SuspectCodesInner.AdditionalSuspectCodes = value; }
		}

		public List<IUnusualOperationRefCode> AdditionalUnusualCodes
		{
			get { return SuspectCodesInner.UnusualCodes; }
			set { SuspectCodesInner.UnusualCodes = value; }
		}

		public List<ISuspectOperationRefBankCriteria> AdditionalBankCriterias
		{
			get { return SuspectCodesInner.BankCriterias; }
			set { SuspectCodesInner.BankCriterias = value; }
		}

		public List<ISuspectOperationRefCode> SuspectCodes
		{
			get { return SuspectCodesInner.SuspectCodes; }
		}

		public List<ISuspectOperationRefCode> SuspectCodesForPayer
		{
			get { return SuspectCodesInner.SuspectCodesForPayer; }
			set { SuspectCodesInner.SuspectCodesForPayer = value; }
		}
		
		public List<ISuspectOperationRefCode> SuspectCodesForPayerRepresentative
		{
			get { return SuspectCodesInner.SuspectCodesForPayerRepresentative; }
			set { SuspectCodesInner.SuspectCodesForPayerRepresentative = value; }
		}

		public List<ISuspectOperationRefCode> SuspectCodesForReceiverRepresentative
		{
			get { return SuspectCodesInner.SuspectCodesForReceiverRepresentative; }
			set { SuspectCodesInner.SuspectCodesForReceiverRepresentative = value; }
		}

		public List<ISuspectOperationRefCode> SuspectCodesForReceiver
		{
			get { return SuspectCodesInner.SuspectCodesForReceiver; }
			set { SuspectCodesInner.SuspectCodesForReceiver = value; }
		}

		public List<ISuspectOperationRefCode> SuspectCodesForChargePerson
		{
			get { return SuspectCodesInner.SuspectCodesForChargePerson; }
			set { SuspectCodesInner.SuspectCodesForChargePerson = value; }
		}


		public override bool NeedToSave
		{
			get
			{
				if (base.NeedToSave)
					return true;
				// Reading SuspectOperationInfo here may load the details from the database.
				if (SuspectOperationInfo.Changed)
					return true;
				// The null check never fails, since the getter always creates the collection;
				// reaching it loads the codes.
				if (SuspectCodesInner != null && SuspectCodesInner.Changed)
					return true;
				return false;
			}
		}

		#endregion


		protected override void Initialize()
		{
			base.Initialize();
			SetTypeID(RObjectStandardTypes.OesSuspectOperation);
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			base.VirtSave(pConnection);
			
			// Runs after the base save, which comes first in case the codes and details depend on
			// the message record.
			SuspectCodesInner.Save(pConnection);
			SuspectOperationInfo.Save(pConnection);
		}


		/// <summary>
		/// Версия сообщения
		/// </summary>
		private static string _sVersion = "2";
	}

}
