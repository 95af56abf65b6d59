/*
 * Models one restriction on an account: which typical restriction applies, its dates, priority,
 * optional sum and operation-count limits, and the owner object it belongs to. It is loaded, saved
 * and deleted through the stored procedures named in the class attributes. Property getters call
 * CheckLoad first, so values come from storage on first read. The restriction type decides which
 * limits are kept. NeedToSave drops the unused sums or counters and copies the source sum into its
 * raw persisted fields before the base decides. RObjectRestrictionCollection loads every
 * restriction of one owner through the same read procedure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Data;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Business.Core;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Client;

namespace QUARATOR.Common
{
	/// <summary>
	/// Ограничение со стороны корр счета
	/// </summary>
	[RContextParameter(RContextParameter.SEID, "p_nSEID", "p_nSEID")]
	[RLoadProcedure("OBJECT_LINK.Get_Restriction", AutoAddErrorParam = false)]
	[RSavedProcedure("OBJECT_LINK.Restrict_Save", ThisOnly = true, AutoAddErrorParam = false)]
	[RContextParameter(RContextParameter.OPID, "p_nOPID", "p_nOPID")]
	[RContextParameter(RContextParameter.PHID, "p_nPHID", "p_nPHID")]
	[RContextParameter(RContextParameter.EMID, "p_nEMID", "p_nEMID")]
	[RContextParameter(RContextParameter.ODDT, "p_dtODDT")]
	[RSavedClassProperty(null, "p_nNew", "New")]
	[RSavedClassProperty("p_nRestrictID", "p_nRestrictID", "ID", SavedOraType = DbParameterType.Decimal,
	SavedDirection = ParameterDirection.InputOutput, DeleteName = "p_nRestrictID",
	LoadOraType=DbParameterType.Decimal,LoadDirection=ParameterDirection.Input)]
	[RDeleteProcedure("OBJECT_LINK.Restrict_Delete")]
	[RSavedClassProperty("B20SCDE", "p_nState", "ApplicationStateID")]
	[DataContract]
	public class RObjectRestriction : RBusinessObject<RObjectRestrictionState>
	{
		/// <summary>
		/// The owner is identified by this id and type pair. The Owner setter keeps the pair in
		/// step with objOwner and writes zeros when the owner is cleared.
		/// </summary>
		private decimal ownerID;
		private long ownerTypeID;
		private decimal linkId;
		private decimal? clientId;
		private DateTime? beginDate;
		private DateTime? endDate;
		private DateTime? activateDate;
		private decimal? sourceCount;
		private decimal? tempCount;
		/// <summary>
		/// These sum objects are built on demand. What is actually persisted is the amount in ssum
		/// and tsum and the currency id in curc, reached through the b20 properties.
		/// </summary>
		private ISum sourceSum;
		private ISum tempSum;
		private string flag;
		private String comment;
		private ITypicalRestriction restrictionType;
		private decimal? restrictionTypeID;
		private int m_PriorityOrder;
		private IClient clientInitiator;
		/// <summary>
		/// This static cache is shared by all instances and is filled on the first read of
		/// AccountLinkMember.
		/// </summary>
		private static ITypicalLinkMember accountLinkMember = null;
		#region AdditionalFields
		/// <summary>
		/// This is the cached owner object. When it is present, VirtSave may save it before the
		/// restriction itself.
		/// </summary>
		private RObject objOwner;
		private decimal? ssum;
		private decimal? curc;
		private decimal? tsum;
		private decimal? restrictionPart;
		/// <summary>
		/// These hold the save procedure's output parameters. Their getters return an empty string
		/// in place of null.
		/// </summary>
		private string _error;
		private string _errorParams;

		#endregion

		#region .ctors

		public RObjectRestriction()
			: base()
		{

		}

		public RObjectRestriction(decimal id)
			: base(id)
		{
		}

		public RObjectRestriction(bool isNew)
			: base(isNew)
		{
		}

		#endregion

		protected override void Initialize()
		{
			base.Initialize();
			// Every instance is given the restriction standard type after base initialization.
			SetTypeID(RObjectStandardTypes.RORDER_RESTRICT);
		}

		/// <summary>
		/// Нужно ли сохранять
		/// </summary>
		public override bool NeedToSave
		{
			get
			{
				// With no type, or a type that needs no sum counters, both sums are cleared, and
				// their setters also null b20ssum, b20curc and b20tsum. Otherwise the amount and
				// currency are copied again from the cached sourceSum, so changes made on that
				// object after it was assigned still reach the persisted fields.
				if (!NeedRegistrationSummaCountres)
				{
					SourceSum = null;
					TempSum = null;
				}
				else
				{
					if (sourceSum != null)
					{
						this.b20ssum = sourceSum.AmountInMinimalUnit;
						this.b20curc = sourceSum.Currency.ID;
					}
				}
				// Operation counters are kept only when the restriction type enables them.
				if (RestrictionType == null || !RestrictionType.OperationCountersEnabled)
				{
					SourceCount = null;
					TempCount = null;
				}

				// The flag is overwritten from the restriction type, when one is set, on each save
				// check, so a value set directly on Flag does not survive saving.
				if (this.RestrictionType != null)
					this.Flag = this.RestrictionType.Flag;

				// The base makes the final decision, using the fields as adjusted above.
				return base.NeedToSave;
			}
		}

		protected override void VirtSave(IRSaveProvider provider)
		{
			// The owner is saved first only when it is loaded or new. Its ID and TypeID, which
			// that save may assign, are then copied in before this restriction's own save writes
			// OwnerID and OwnerTypeID.
			if (objOwner != null)
			{
				if (objOwner.IsLoad || objOwner.New)
				{
					objOwner.Save(provider);
					this.OwnerID = Owner.ID;
					this.OwnerTypeID = Owner.TypeID;
				}
			}

			base.VirtSave(provider);
		}

		protected override void VirtDelete(IRSaveProvider provider)
		{
			base.VirtDelete(provider);
		}

		protected override QUARATOR.Core.IErrorCollection VirtValidateBeforeSaving(IRSaveProvider pConnection)
		{
			// Each check adds to the same collection, so every problem is reported together rather
			// than stopping at the first.
			IErrorCollection result = base.VirtValidateBeforeSaving(pConnection);

			if (this.RestrictionType == null)
			{
				result.Add(new RError("TEXT", "Не задано типовое ограничение"));
			}

			if (this.State == null)
			{
				result.Add(new RError("TEXT", "Не задано состояние ограничения"));
			}

			if (this.BeginDate == null)
			{
				result.Add(new RError("TEXT", "Не задана дата начала действия"));
			}

			if (this.RestrictionType != null)
			{
				if (this.NeedRegistrationSummaCountres)
				{
					// AmountInMinimalUnit is nullable, since it is assigned from b20ssum. A null
					// amount therefore fails the lifted comparison just as a negative one does: 0
					// passes, while -1 and null both fail.
					if (this.SourceSum == null || !(this.SourceSum.AmountInMinimalUnit >= 0))
					{
						result.Add(new RError("TEXT", "Задана неверная сумма ограничения"));
					}
					// A currency equal to the manager's Empty counts as missing. The SourceSum
					// getter itself assigns Empty when no positive currency id is stored, so such
					// a restriction fails here.
					if (this.SourceSum == null || this.SourceSum.Currency == null || this.SourceSum.Currency == this.EmptyCurrency)
					{
						result.Add(new RError("TEXT", "Не задана валюта ограничения"));
					}
				}
				if (this.RestrictionType.OperationCountersEnabled)
				{
					// SourceCount is nullable, so a null value fails this check just like 0 or a
					// negative number; a count of 1 passes.
					if (!(this.SourceCount > 0))
					{
						result.Add(new RError("TEXT", "Задано неверное число операций"));
					}
				}
			}
			return result;
		}

		#region IRObjectRestriction Members

		/// <summary>
		/// добавить счет к ограничению
		/// </summary>
		/// <param name="account"></param>
		public void AddAccount(IAccount account)
		{
			// A null account is rejected before any link is created.
			if (account == null)
			{
				throw new ArgumentNullException("account");
			}

			// Each call adds a new link, so two calls give two account links. AccountLink and
			// RestrictedAccount then see only the first one.
			ITypicalLink accountTypicalLink = AccountLinkMember.TypicalLink;
			if (account != null)
			{
				IObjectLink link = accountTypicalLink.GetLink(this, account, RTypicalLinkMemberState.Active);
				this.ObjectLinkCollection.Add(link);
			}
		}

		/// <summary>
		/// установить счет
		/// </summary>
		/// <param name="account"></param>
		private void SetAccount(IAccount account)
		{
			// An existing account link is reused by replacing its member. A new link is created
			// only when none exists and the account is non-null. Passing null with a link present
			// leaves the link in place with a null member.
			ITypicalLink accountTypicalLink = AccountLinkMember.TypicalLink;

			if (this.AccountLink == null)
			{
				if (account != null)
				{
					IObjectLink link = accountTypicalLink.GetLink(this, account, RTypicalLinkMemberState.Active);
					this.ObjectLinkCollection.Add(link);
				}
			}
			else
			{
				this.AccountLink.Member = account;
			}
		}

		/// <summary>
		/// выбирает счет из коллекции
		/// </summary>
		/// <returns></returns>
		private IAccount GetAccount()
		{
			if (this.AccountLink == null)
			{
				return null;
			}

			// Returns null when the linked member is not an IAccount.
			return this.AccountLink.Member as IAccount;
		}
		#endregion

		#region Типовое распоряжение
		/// <summary>
		/// ID типового распоряжения
		/// </summary>
		[RSavedProperty("b20ltyp", "p_nTypicalRestrictID")]
		[DataMember]
		private decimal? RestrictionTypeID
		{
			// The id is private but persisted as b20ltyp and serialized, so the type travels as an
			// id while RestrictionType itself is ignored by the data contract.
			get
			{
				this.CheckLoad();
				return this.restrictionTypeID;
			}
			set
			{
				this.restrictionTypeID = value;
			}
		}

		/// <summary>
		/// Типовое распоряжение
		/// </summary>
		[IgnoreDataMember]
		public ITypicalRestriction RestrictionType
		{
			get
			{
				this.CheckLoad();
				// Resolved from the id on first use and then cached; a null or 0 id means no type.
				// Setting RestrictionTypeID directly does not clear the cached object.
				if (this.restrictionType == null)
				{
					if ((this.RestrictionTypeID != null) && (this.RestrictionTypeID != 0))
						this.restrictionType = RBusinessObjectFactory
							.Current
							.GetObject<ITypicalRestriction>(this.RestrictionTypeID.Value);
				}
				return this.restrictionType;
			}
			set
			{
				this.restrictionType = value;
				// The id is kept in step with the object. PriorityOrder is notified as well
				// because its getter clamps against the type's range.
				this.restrictionTypeID = restrictionType == null ? (decimal?)null : restrictionType.ID;
				NotifyPropertyChanged(() => this.RestrictionType);
				NotifyPropertyChanged(() => this.PriorityOrder);
			}
		}
		#endregion

		#region Владелец
		/// <summary>
		/// ID объекта владельца
		/// </summary>
		[DataMember]
		[RSavedProperty("b20owid", "p_nOwnerID")]
		public decimal OwnerID
		{
			get
			{
				CheckLoad();
				return ownerID;
			}
			set
			{
				ownerID = value;
			}
		}

		/// <summary>
		/// Тип объекта владельца
		/// </summary>
		[DataMember]
		[RSavedProperty("b20owst", "p_nOwnerTypeID")]
		public long OwnerTypeID
		{
			get
			{
				CheckLoad();
				return ownerTypeID;
			}
			set
			{
				ownerTypeID = value;
			}
		}

		/// <summary>
		/// Объект владелец
		/// </summary>
		[IgnoreDataMember]
		public RObject Owner
		{
			get
			{
				if (objOwner == null)
				{
					// The owner is resolved from OwnerID and OwnerTypeID on first access, and the
					// result is null if the factory object is not an RObject. Once cached, it
					// makes VirtSave consider saving the owner.
					objOwner = RBusinessObjectFactory.Current.GetObject(this.OwnerID, this.OwnerTypeID) as RObject;
				}

				return objOwner;
			}
			set
			{
				objOwner = value;
				if (value != null)
				{
					this.OwnerID = value.ID;
					this.OwnerTypeID = value.TypeID;
				}
				else
				{
					// The fields are not nullable, so a cleared owner is stored as zeros.
					this.OwnerID = 0;
					this.OwnerTypeID = 0;
				}
				NotifyPropertyChanged(() => this.Owner);
			}
		}
		#endregion

		/// <summary>
		/// линия в дереве
		/// </summary>
		[DataMember]
		[RSavedProperty("b20link", "p_nLinkID")]
		decimal LinkId
		{
			// This non-public value is persisted as b20link and serialized with the other data
			// members.
			get
			{
				CheckLoad();
				return linkId;
			}
			set
			{
				linkId = value;
			}
		}

		/// <summary>
		/// Клиент, инициализировавший ограничение
		/// </summary>
		[DataMember]
		[RSavedProperty("b20clid", "p_nClientID")]
		public decimal? ClientId
		{
			get
			{
                CheckLoad();
                return clientId;
			}
			set
			{
				this.clientId = value;
				RaisePropertyChanged(() => this.ClientId);
				RaisePropertyChanged(() => this.ClientInitiator);
			}
		}

		#region ClientInitiator

		[IgnoreDataMember]
		public IClient ClientInitiator
		{
			get
			{
				this.CheckLoad();
				if (this.clientInitiator == null)
				{
					if (this.ClientId != null && (this.ClientId != 0))
					{
						this.clientInitiator = RBusinessObjectFactory.Current.GetObject<IClient>(this.ClientId.Value);
					}
				}

				return this.clientInitiator;
			}
			set
			{
				this.clientInitiator = value;
				// Clearing the initiator stores 0 rather than null; the getter treats 0 and null
				// alike as no client.
				this.ClientId = this.clientInitiator == null ? 0 : this.clientInitiator.ID;
				RaisePropertyChanged(() => this.ClientInitiator);
			}
		}

		#endregion
        /// <summary>
        /// Начало действия
        /// </summary>
        [RSavedProperty("b20dbeg", "p_dtStartDate")]
        [DataMember]
        public DateTime? BeginDate
        {
            get
            {
                this.CheckLoad();
                return this.beginDate;
            }
            set
            {
                this.beginDate = value;
                RaisePropertyChanged(() => this.BeginDate);
            }
        }

        /// <summary>
        /// Окончание действия
        /// </summary>
        [DataMember]
        [RSavedProperty("b20dend", "p_dtFinishDate")]
        public DateTime? EndDate
        {
            get
            {
                this.CheckLoad();
                return this.endDate;
            }
            set
            {
                this.endDate = value;
                RaisePropertyChanged(() => this.EndDate);
            }
        }

        /// <summary>
        /// Дата активации
        /// </summary>
        [RSavedProperty("b20dact", "p_dtLastActivateDate")]
		[DataMember]
		public DateTime? ActivateDate
		{
			get
			{
				this.CheckLoad();
				return this.activateDate;
			}
			set
			{
				this.activateDate = value;
				RaisePropertyChanged(() => this.ActivateDate);
			}
		}

		/// <summary>
		/// Приоритетность
		/// </summary>
		[DataMember]
		[RSavedProperty("b20rang", "p_nPriorityOrder")]
		public int PriorityOrder
		{
			get
			{
				this.CheckLoad();
				// The stored value is clamped on read and the field itself is not changed. With
				// MinPriority 1 and MaxPriority 5, a stored 0 reads as 1 and a stored 3 reads as
				// 3. Without a type the raw value is returned.
				var result = this.m_PriorityOrder;
				var type = this.RestrictionType;
				if (type != null)
				{
					if (result < type.MinPriority || result > type.MaxPriority)
						result = type.MinPriority;
				}

				return result;
			}
			set
			{
				this.m_PriorityOrder = value;
				RaisePropertyChanged(() => this.PriorityOrder);
			}
		}

		/// <summary>
		/// Первоначальное количество операций
		/// </summary>
		[RSavedProperty("b20scnt", "p_nInitialOperCount")]
		[DataMember]
		public decimal? SourceCount
		{
			get
			{
				CheckLoad();
				return sourceCount;
			}
			set
			{
				sourceCount = value;
				RaisePropertyChanged(() => this.SourceCount);
			}
		}

		/// <summary>
		/// Текущее количество операций
		/// </summary>
		[RSavedProperty("b20dcnt", "p_nCurrentOperCount")]
		[DataMember]
		public decimal? TempCount
		{
			get
			{
				CheckLoad();
				return tempCount;
			}
			set
			{
				tempCount = value;
				RaisePropertyChanged(() => this.TempCount);
			}
		}

		[IgnoreDataMember]
		ICurrency EmptyCurrency
		{
			get
			{
				// A currency manager is created on each read to obtain its Empty currency.
				ICurrencyManager rCurrManager = RBusinessObjectFactory.Current.CreateObject(typeof(ICurrencyManager)) as ICurrencyManager;
				return rCurrManager.Empty;
			}
		}

		/// <summary>
		/// Первоначальная сумма
		/// </summary>
		[IgnoreDataMember]
		public ISum SourceSum
		{
			get
			{
				this.CheckLoad();
				// Built on first read from the raw fields. A positive b20curc loads that currency
				// by id; a null or non-positive id gives the empty currency. The amount comes from
				// b20ssum.
				if (this.sourceSum == null)
				{
					this.sourceSum = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
					if (this.b20curc > 0)
					{
						this.sourceSum.Currency = RBusinessObjectFactory.Current.GetObject<ICurrency>(this.b20curc.Value);
					}
					else
					{
						this.sourceSum.Currency = this.EmptyCurrency;
					}
					this.sourceSum.AmountInMinimalUnit = this.b20ssum;
				}

				return this.sourceSum;
			}
			set
			{
				this.sourceSum = value;
				// The amount and currency id are copied at once, so a non-null sum must carry a
				// non-null Currency.
				if (this.sourceSum != null)
				{
					this.b20ssum = this.sourceSum.AmountInMinimalUnit;
					this.b20curc = this.sourceSum.Currency.ID;
				}
				else
				{
					this.b20ssum = null;
					this.b20curc = null;
				}
				RaisePropertyChanged(() => this.SourceSum);
			}
		}

		/// <summary>
		/// Первоначальная сумма
		/// </summary>
		[RSavedProperty("b20ssum", "p_nInitialSumma")]
		[DataMember(Name = "SourceSum")]
		decimal? b20ssum
		{
			// This raw persisted amount is serialized under the name SourceSum, while the ISum
			// property is not serialized.
			get { return ssum; }
			set { ssum = value; }
		}

		/// <summary>
		/// A single currency id serves both sums. The TempSum setter writes only the amount, so the
		/// current sum's currency is always the one stored from the source sum.
		/// </summary>
		[RSavedProperty("b20curc", "p_nCurrency")]
		[DataMember(Name = "Currency")]
		decimal? b20curc
		{
			get { return curc; }
			set { curc = value; }
		}

		/// <summary>
		/// Текущая сумма
		/// </summary>
		[IgnoreDataMember]
		public ISum TempSum
		{
			get
			{
				this.CheckLoad();
				if (this.tempSum == null)
				{
					// Built the same way as SourceSum, but the amount comes from b20tsum.
					this.tempSum = RBusinessObjectFactory.Current.CreateObject(typeof(ISum)) as ISum;
					if (this.b20curc > 0)
					{
						this.tempSum.Currency = RBusinessObjectFactory.Current.GetObject<ICurrency>(this.b20curc.Value);
					}
					else
					{
						var mgr = RBusinessObjectFactory.Current.CreateObject(typeof(ICurrencyManager)) as ICurrencyManager;
						this.tempSum.Currency = mgr.Empty;
					}

					this.tempSum.AmountInMinimalUnit = this.b20tsum;
				}

				return this.tempSum;
			}
			set
			{
				this.tempSum = value;
				if (this.tempSum != null)
				{
					this.b20tsum = this.tempSum.AmountInMinimalUnit;
				}
				else
				{
					this.b20tsum = null;
				}
				RaisePropertyChanged(() => this.TempSum);
			}
		}

		/// <summary>
		/// Текущая сумма
		/// </summary>
		[DataMember(Name = "TempSum")]
		[RSavedProperty("b20tsum", "p_nCurrentSumma")]
		decimal? b20tsum
		{
			get
			{
				// Unlike b20ssum and b20curc, reading this value triggers CheckLoad first.
				this.CheckLoad();
				return tsum;
			}
			set { tsum = value; }
		}

		/// <summary>
		/// Диапазон ограничения
		/// </summary>
		[DataMember]
		[RSavedProperty("b20part", "p_nRestrictionPart")]
		public decimal? RestrictionPart
		{
			get
			{
				this.CheckLoad();
				return this.restrictionPart;
			}
			set
			{
				this.restrictionPart = value;
				RaisePropertyChanged(() => this.RestrictionPart);
			}
		}


		/// <summary>
		/// Обозначения
		/// </summary>
		[DataMember]
		[RSavedProperty("b20flag", "p_sFlags")]
		public string Flag
		{
			get
			{
				this.CheckLoad();
				return this.flag;
			}
			set
			{
				this.flag = value;
				RaisePropertyChanged(() => this.Flag);
			}
		}

		/// <summary>
		/// Комментарий
		/// </summary>
		[DataMember]
		[RSavedProperty("b20comm", "p_sComment")]
		public string Comment
		{
			get
			{
				this.CheckLoad();

				// A null comment is replaced by an empty string and stored back, so reads never
				// return null.
				if (string.IsNullOrEmpty(this.comment))
					this.comment = string.Empty;

				return this.comment;
			}
			set
			{
				this.comment = value;
				RaisePropertyChanged(() => this.Comment);
			}
		}

		/// <summary>
		/// Ошибка
		/// </summary>
		[RSavedProperty(null, "p_sError", SavedOraType = DbParameterType.Varchar2,SavedSize=32000, SavedDirection=ParameterDirection.Output)]
		public string Error
		{
			// This value is filled from the save procedure's output parameter.
			get
			{
				this.CheckLoad();
				if (this._error == null)
					this._error = string.Empty;

				return this._error;
			}
			set
			{
				this._error = value;
			}
		}

		/// <summary>
		/// Ошибка
		/// </summary>
		[RSavedProperty(null, "p_sErrorParams", SavedOraType = DbParameterType.Varchar2, SavedSize = 32000, SavedDirection = ParameterDirection.Output)]
		public string ErrorParams
		{
			get
			{
				this.CheckLoad();
				if (this._errorParams == null)
					this._errorParams = string.Empty;

				return this._errorParams;
			}
			set
			{
				this._errorParams = value;
			}
		}

		[IgnoreDataMember]
		public bool NeedRegistrationSummaCountres
		{
			get
			{
				this.CheckLoad();
				if (RestrictionType == null)
					return false;

				// The result is true when the type enables sum counters, or when it enables
				// neither kind of counter. It is false when only operation counters are enabled or
				// when there is no type. So a type with neither counter still keeps and validates
				// a sum.
				return RestrictionType.SummaCountersEnabled ||
					(!RestrictionType.OperationCountersEnabled && !RestrictionType.SummaCountersEnabled);
			}
		}
		[IgnoreDataMember]
		public RObjectLink AccountLink
		{
			get
			{
				this.CheckLoad();
				// Returns the first link whose typical member matches AccountLinkMember, or null
				// when there is none.
				return (this.ObjectLinkCollection.FirstOrDefault(p => p.TypicalLinkMember.ID == AccountLinkMember.ID) as RObjectLink);
			}
		}

		/// <summary>
		/// Счет
		/// </summary>
		[IgnoreDataMember]
		public IAccount RestrictedAccount
		{
			set
			{
				SetAccount(value);
				RaisePropertyChanged(() => this.RestrictedAccount);
			}
			get
			{
				this.CheckLoad();
				return GetAccount();
			}
		}

		/// <summary>
		/// Счет
		/// </summary>
		public static ITypicalLinkMember AccountLinkMember
		{
			get
			{
				// The member is looked up once and cached in the static field for all instances.
				// It is the first member of the typical link whose primary type is the restriction
				// type and whose secondary type is the account type. If none matches, the field
				// stays null and the lookup is repeated on the next read.
				if (accountLinkMember == null)
				{
					ITypicalLink typicalLink = RTypicalLink.GetTypicalLink(8); //Ограничение счета
					ITypicalLinkMemberCollection members = typicalLink.MemberCollection;
					accountLinkMember = members.Where(
							member =>
								(member.PrimaryMemberType.ID == (long)RObjectStandardTypes.RSTAND_TYPE_RESTRICTION) &&
								(member.SecondaryMemberType.ID == (long)RObjectStandardTypes.RSTAND_TYPE_ACCOUNT)
							||
							(member.SecondaryMemberType.ID == (long)RObjectStandardTypes.RSTAND_TYPE_ACCOUNT) &&
								(member.PrimaryMemberType.ID == (long)RObjectStandardTypes.RSTAND_TYPE_RESTRICTION)
					).FirstOrDefault();
				}
				return accountLinkMember;
			}
		}
	}

	/// <summary>
	/// Restrictions are read for one owner with the same procedure as a single restriction, keyed
	/// by column b20obid. MBID and MBST supply the owner id and type as parameters.
	/// </summary>
	[RReadCollection(
		"OBJECT_LINK.Get_Restriction", ColID = "b20obid",
		Method = RReadMethod.Procedure, AutoAddErrorParam = false
		)]
	public class RObjectRestrictionCollection : RObjectCollection<RObjectRestriction>
	{
		/// <summary>
		/// Конструктор по умолчанию - для WCF
		/// </summary>
		private RObjectRestrictionCollection()
		{
		}

		public RObjectRestrictionCollection(IEnumerable<RObjectRestriction> coll) : base(coll)
		{}

		public RObjectRestrictionCollection(RObject p_objOwner)
		{
			// The owner must be set before loading, because MBID and MBST read Owner.ID and
			// Owner.TypeID.
			this.Owner = p_objOwner;
		}

		#region Owner

		private RObject objOwner;

		[RNonServiceProperty]
		public RObject Owner
		{
			get { return objOwner; }
			set { objOwner = value; }
		}

		[RServiceProperty("p_nOWID")]
		decimal MBID
		{
			get { return Owner.ID; }
		}

		[RServiceProperty("p_nOWST")]
		long MBST
		{
			get { return Owner.TypeID; }
		}
		#endregion



		/// <summary>
		/// Найти ограничение по типовому ограничению
		/// </summary>
		/// <param name="typicalRestriction"></param>
		/// <returns>найденное ограничение либо NULL</returns>
		public RObjectRestriction FindByTypicalRestriction(ITypicalRestriction typicalRestriction)
		{
			RObjectRestriction result = null;
			// Performs a linear scan and returns the first restriction that is not deleted and
			// whose type id matches. Deleted entries are passed over, so a restriction of the same
			// type added after a deletion is still found. Returns null when nothing matches.
			foreach (RObjectRestriction r in this.Items)
			{
				if ((r.RestrictionType.ID == typicalRestriction.ID) && (!r.Deleted))
				{
					result = r;
					break;
				}
			}
			return result;
		}
	}
}
