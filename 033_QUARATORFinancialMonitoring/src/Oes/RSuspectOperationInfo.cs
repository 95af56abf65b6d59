/*
 * Exposes a suspicious-operation record over the RH09Table row fields and converts each field to a
 * typed value. Every setter raises a property-change notification through an expression that names
 * the property. Nullable fields map to nullable results, enum codes kept as text are parsed with
 * int.Parse, and three boolean properties share one bit mask in ADFG. Money amounts are ISum
 * objects built lazily from amount and currency fields and cached until a setter replaces them.
 * Initialize runs the base setup and then tags the object with the OesSuspectInformationInfo
 * standard type.
 */
using System;
using System.Linq.Expressions;
using QUARATOR.Common;
using QUARATOR.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core;

namespace QUARATOR.FinancialMonitoring.Oes
{
	public class RSuspectOperationInfo : RH09Table, ISuspectOperationInfo
	{
		/// <summary>
		/// Cached sums stay null until first read or assigned; the client selling sum's cache stays
		/// null for as long as CUCN is empty.
		/// </summary>
		private ISum m_OperationSum;

		private ISum m_OperationSumInRubEquivalent;

		private ISum m_ClientSellingSum;

		public RSuspectOperationInfo() { }

		public RSuspectOperationInfo(bool bNew)
			: base(bNew)
		{
		}

		/// <summary>Конструктор с инициализацией у объекта состояния новости.</summary>
		public RSuspectOperationInfo(ROesBase oes)
			: base(oes)
		{
		}

		#region ISuspectOperationInfo Members

		public SuspectOperationTransactSystem TransactionSystem
		{
			// Read-only: the value comes straight from TSID by cast.
			get { return (SuspectOperationTransactSystem)this.TSID; }
		}
		public string OperationID
		{
			get { return this.SEID; }
			set
			{
				this.SEID = value;
				// Because the lambda names the property, renaming the property keeps the
				// notification name in step.
				RaisePropertyChanged(() => this.OperationID);
			}
		}

		public DateTime? OperationDate
		{
			get { return this.OPDT; }
			set
			{
				this.OPDT = value;
				RaisePropertyChanged(() => this.OperationDate);
			}
		}

		public ISum OperationSum
		{
			get
			{
				if (this.m_OperationSum == null)
				{
					this.m_OperationSum = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
					// Without CURR the sum becomes zero in the resident currency and ignores SUMM,
					// so a missing currency always reads as 0.
					if (CURR.HasValue)
					{
						this.m_OperationSum.AmountInMinimalUnit = this.SUMM;
						this.m_OperationSum.Currency =
							this.m_CurrencyManager.CurrencyCollection.Find((decimal)this.CURR.Value);
					}
					else
					{
						this.m_OperationSum.AmountInMinimalUnit = new decimal(0);
						this.m_OperationSum.Currency = this.m_CurrencyManager.ResidentCurrency;
					}
				}

				return this.m_OperationSum;
			}
			set
			{
				this.m_OperationSum = value;
				// A null value clears only the cache. SUMM and CURR keep their values, and the
				// next read rebuilds from them, or as zero if CURR is empty.
				if (value != null)
				{
					this.SUMM = value.AmountInMinimalUnit;
					this.CURR = (int)value.Currency.ID;
				}
				RaisePropertyChanged(() => this.OperationSum);
			}
		}

		public ISum OperationSumInRubEquivalent
		{
			get
			{
				if (this.m_OperationSumInRubEquivalent == null)
				{
					this.m_OperationSumInRubEquivalent = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
					this.m_OperationSumInRubEquivalent.AmountInMinimalUnit = this.SUME;
					// The rouble equivalent takes SUME as the amount and always uses the resident
					// currency.
					this.m_OperationSumInRubEquivalent.Currency = this.m_CurrencyManager.ResidentCurrency;
				}

				return this.m_OperationSumInRubEquivalent;
			}
			set
			{
				this.m_OperationSumInRubEquivalent = value;
				if (value != null)
				{
					this.SUME = value.AmountInMinimalUnit;
				}
				RaisePropertyChanged(() => this.OperationSumInRubEquivalent);
			}
		}

		public ISum ClientSellingSum
		{
			get
			{
				if (this.m_ClientSellingSum == null)
				{
					// Unlike the other sums, nothing is created when CUCN is empty: the getter
					// returns null and checks CUCN again on the next read.
					if (CUCN.HasValue)
					{
						this.m_ClientSellingSum = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
						this.m_ClientSellingSum.AmountInMinimalUnit = this.SUMC;
						this.m_ClientSellingSum.Currency =
							this.m_CurrencyManager.CurrencyCollection.Find((decimal)this.CUCN.Value);
					}
				}

				return this.m_ClientSellingSum;
			}
			set
			{
				this.m_ClientSellingSum = value;
				if (value != null)
				{
					this.SUMC = value.AmountInMinimalUnit;
					this.CUCN = (int)value.Currency.ID;
				}
				RaisePropertyChanged(() => this.ClientSellingSum);
			}
		}

		public string MetalCode
		{
			get { return this.METL; }
			set
			{
				this.METL = value;
				RaisePropertyChanged(() => this.MetalCode);
			}
		}

		public decimal? PaymentDocumentNumber
		{
			get { return this.NPDC; }
			set
			{
				this.NPDC = value;
				RaisePropertyChanged(() => this.PaymentDocumentNumber);
			}
		}

		public DateTime? PaymentDocumentDate
		{
			get { return this.DPDC; }
			set
			{
				this.DPDC = value;
				RaisePropertyChanged(() => this.PaymentDocumentDate);
			}
		}

		public SuspectOperationDecision? Decision
		{
			get { return (SuspectOperationDecision?)this.DECI; }
			set
			{
				// A null decision stays null in DECI; any other decision is stored as its integer.
				this.DECI = value == null ? (int?)null : (int)value;
				RaisePropertyChanged(() => this.Decision);
			}
		}

		public DateTime? RevealDate
		{
			get { return this.DATS; }
			set
			{
				this.DATS = value;
				RaisePropertyChanged(() => this.RevealDate);
			}
		}

		public DateTime? ResumptionDate
		{
			get { return this.RESD; }
			set
			{
				this.RESD = value;
				RaisePropertyChanged(() => this.ResumptionDate);
			}
		}

		public string Assignment
		{
			get { return this.PRIM; }
			set
			{
				this.PRIM = value;
				RaisePropertyChanged(() => this.Assignment);
			}
		}

		public SuspectOperationTerrorismFinancing? TerrorSign
		{
			get { return (SuspectOperationTerrorismFinancing?)this.TERR; }
			set
			{
				this.TERR = value == null ? (int?)null : (int)value;
				RaisePropertyChanged(() => this.TerrorSign);
			}
		}

		public SuspectOperationMemebrBankSign PayerBankSign
		{
			// BPAY must hold integer text; for example "2" reads as
			// (SuspectOperationMemebrBankSign)2. BREC, PART and PRSD below follow the same rule.
			get { return (SuspectOperationMemebrBankSign)int.Parse(this.BPAY); }
			set
			{
				this.BPAY = ((int)value).ToString();
				RaisePropertyChanged(() => this.PayerBankSign);
			}
		}

		public SuspectOperationMemebrBankSign ReceiverBankSign
		{
			get { return (SuspectOperationMemebrBankSign)int.Parse(this.BREC); }
			set
			{
				this.BREC = ((int)value).ToString();
				RaisePropertyChanged(() => this.ReceiverBankSign);
			}
		}

		public SuspectOperationThirdPartySign ThirdPartySign
		{
			get { return (SuspectOperationThirdPartySign)int.Parse(this.PART); }
			set
			{
				this.PART = ((int)value).ToString();
				RaisePropertyChanged(() => this.ThirdPartySign);
			}
		}

		public SuspectOperationCashSign CashSign
		{
			get { return (SuspectOperationCashSign)int.Parse(this.PRSD); }
			set
			{
				this.PRSD = ((int)value).ToString();
				RaisePropertyChanged(() => this.CashSign);
			}
		}
		public IState SuspectOperationState
		{
			get {
				// An empty STAT returns null without a lookup; otherwise STAT is looked up among
				// the application states of type declaration 143.
				if (this.STAT == null){
					return null;
				}
				return RTypePull.GetTypeDeclaration(143m).ApplicationStates.FindByApplicationStateID(this.STAT.Value);
			}
		}

		public string AdditionalInformation
		{
			get { return this.DSCR; }
			set
			{
				this.DSCR = value;
				RaisePropertyChanged(() => this.AdditionalInformation);
			}
		}
		#endregion

		public string OpinionHistory
		{
			get { return OPIN; }
			set
			{
				OPIN = value;
				RaisePropertyChanged(()=>this.OpinionHistory);
			}
		}

		private decimal OperationType {
			// OPTP.Value throws when OPTP is empty.
			get { return this.OPTP.Value; }
			set { this.OPTP = value;
				RaisePropertyChanged(()=>this.OperationType);
			}
		}

		private SuspectOperationInfoFlags MaskFlags
		{
			get { return (SuspectOperationInfoFlags)this.ADFG; }
			// Assigning the mask notifies IsMandatoryControl and IsUnusualOperation but not
			// IsHandMade, whose own setter raises that notification.
			set { this.ADFG = (int)value;
				RaisePropertyChanged(()=>this.IsMandatoryControl);
				RaisePropertyChanged(() => this.IsUnusualOperation);
			}
		}

		public bool IsMandatoryControl
		{
			get { return MaskFlags.BitGet(SuspectOperationInfoFlags.MandatoryControl); }
			// Read-modify-write: the current mask from ADFG goes to SetFlag with this flag and
			// value, and the result is stored back through MaskFlags.
			set { MaskFlags = MaskFlags.SetFlag(SuspectOperationInfoFlags.MandatoryControl, value);
				RaisePropertyChanged(()=>this.IsMandatoryControl);
			}
		}

		public bool IsUnusualOperation
		{
			get { return MaskFlags.BitGet(SuspectOperationInfoFlags.UnusualOperation); }
			set { MaskFlags = MaskFlags.SetFlag(SuspectOperationInfoFlags.UnusualOperation, value);
				RaisePropertyChanged(() => this.IsUnusualOperation);
			}
		}

		public bool IsHandMade
		{
			get { return MaskFlags.BitGet(SuspectOperationInfoFlags.HandMade); }
			// Same read-modify-write on the HandMade flag; going through MaskFlags also fires the
			// notifications for the other two flag properties.
			set { MaskFlags = MaskFlags.SetFlag(SuspectOperationInfoFlags.HandMade, value);
				RaisePropertyChanged(() => this.IsHandMade);
			}
		}

		/// <summary>Вызывает Initialize и устанавливает тип объекта.</summary>
		protected override void Initialize()
		{
			base.Initialize();
			this.SetTypeID(RObjectStandardTypes.OesSuspectInformationInfo);
		}
	}
}
