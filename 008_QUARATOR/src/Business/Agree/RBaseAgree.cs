using System;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Data;


using QUARATOR.Core;
using QUARATOR.Core.Metadata;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core.Security;
using QUARATOR.Common;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Request;

using QUARATOR.Collection;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Document;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Card;
using QUARATOR.Business.Client;
using QUARATOR.Business.Legal;
using QUARATOR.Business;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.BankProduct.Product;
using QUARATOR.Legal;
using QUARATOR.TypeManager;

using QUARATOR.Agree.Services;

namespace QUARATOR.Business.Agree
{
	/// <summary>
	/// Базовый класс, представляющий абстрактный банковский договор
	/// </summary>
	[RSavedClassProperty("p_nAGID", "ID", LoadOraType = DbParameterType.ReferenceCursor, LoadDirection = ParameterDirection.Input)]
	[RSavedClassProperty("N30AGCD", "Name")]
	[RSavedClassProperty("N30MBST", "TypeID")]
	[RLoadProcedure("Agreend.getAgreeCRS", AutoAddErrorParam = false, ThisOnly = true)]

	public class RBaseAgree : RBusinessObject, IBaseAgree, IThirdPartyRightsDocumentAgree
	{
		#region Fields
		ICollection<ICard> m_cards;
		IClient m_owner;
		/// <summary>
		/// Идентификатор клиента
		/// </summary>
		protected decimal nOwnerID;
		// Дата открытия (вступления в силу)
		private DateTime? dtAgreeSubscriptionDate;
		// Дата устанавливаемого окончания действия договора: информация об истечении срока или положительная информация о пролонгации
		private DateTime? dtAgreeActivateDate;
		// Фактическая дата закрытия (прекращения действия) договора
		private DateTime? dtAgreeDeActivateDate;

		// ID департамента создания
		private decimal _createDepartmentID;
		// Ссылка на банковский департамент создания
		private IDepartment _createDepartment;
		/// ID департамента обслуживания
		private decimal _serviceDepartmentID;
		/// Банковский департамент обслуживания
		private IDepartment _serviceDepartment;
		
		/// ID продукта
		protected decimal _agtp;
		/// Ссылка на банковский продукт
		protected RProductBase _bankProdict;
		/// ID валюты
		private decimal curc;
		/// Валюта
		private ICurrency agreeCurrency;
		/// Коллекция банковских счетов с их тарифами
		protected RAgreeAccountCollection agreeAccountCollection;

		/// Коллекция банковских счетов
		RAccountCollection m_accounts;
		RAllAccountsCollection allAccounts;
		RAccountCollection m_mainAccounts;
		/// Лимит кредитной линии (CSUM)
		private decimal? creditSum;
		/// Лимит кредитной линии объект валюты
		private RSum u_creditLineSUM;
		/// код оператора (OPRI)
		private decimal operatorID;
		/// код договора предшественника (AGPR)
		private decimal agreementPrevID;
		/// Состояние договора
		private int status;
		/// код юрлица (филиала) (CMPC)
		private decimal? companyCode;
		private RLegalUnit _legalUnion;
		/// код юридического договора клиента(серваис лица) N30JACD
		private decimal _juridicalAgreementID;
		/// юридического договора клиента(серваис лица) N30JACD
		private IClientOrganizationAgree _juridicalAgreement;
		/// Тэг параметров договора (TAGO)
		private int? objectTag;
		/// группы доступа
		private IStandardCollectionItem accessGroup;
		/// Лимит о/д (OVDR)
		private decimal? overdraft;
		/// Лимит овердрафта объект валюты
		private RSum u_overdraft;
		/// ID тип документа (DCTP)
		private decimal? documentType;


		/// Минимальный остаток (Сумма неснижаемого остатка) MINB
		private decimal? min_balance;
		private ISum _minimumBalance;
		/// Минимальная сумма (MIND)
		private decimal? sumMIND;
		/// Минимальная сумма = Сумма договора в вв0алюте договора (MIND)
		private ISum _summ;

		/// Значение гипотезы 2.3
		private decimal? fileReceiveID;
		/// дата окончания действия договора DTEF
		private DateTime dateEnd;
		/// Комментарии
		private string comment;
		/// дата предоставления кредитной линии OVEF
		private DateTime? overdraftDateEffective;
		/// срок предоставления кредитной линии OVEX
		private DateTime? overdraftDateExpiration;
		/// число отсрочки по выплатам OFFL
		private decimal delayOfOutstanding;
		///количество пролонгаций PLCN
		private decimal? prolongationCount;
		/// Ссылка на источник данных SOID
		private decimal? sourceId;
		/// идентификатор следующей версии актуализированного 1130-го договора APNX
		private decimal? agreementProductNextCode;
		/// номер лимита, по которому выдается разовая ссуда IDLM
		private string iDLimit;
		/// базовый процент BSPR
		private decimal? baseProcent;
		/// введенная оператором разница между датой начала очередного периода изменения процентной ставки и датой повышения базовой ставки PFDD
		private decimal periodOfFixDayDiff;
		/// ссылка на заявку OBID
		private decimal requestId;
		/// код сделки, по которой начисляются проценты NTOC
		private string nonTradeOperationCode;

		///эл. G30... Требуемый процент обеспечения для поддержания маржинальности%
		private decimal? maintenanceMarginRequirementPercentage;
		private long? _productTpid;

		//гибридный объект
		private RSubAgreeCollection _subAgreeCollection;

		//работа с опциями договора

		//xml строка опций
		private string _xmlOptionString;
		//ссылка на опции
		private RProductOption bankProductOption;
		private INominalAccountDocumentCollection nominalAccountDocuments;
		private RChangeAgreeNumberAdapter m_changeAgreeNumberAdapter = null;
		#endregion

		#region IBaseAgree members
		#region Card links

		/// <summary>
		/// Коллекция карт связанных с договором
		/// </summary>
		public ICollection<ICard> Cards
		{
			get
			{
				// Cards are fetched once and cached. An unsaved agreement (ID 0) returns null and
				// is not cached, so the lookup is retried after the agreement is saved.
				return m_cards ?? (ID != 0 ? (m_cards = REnvironment.Current.SystemPreferences.CardManager.getAgreeCards(this)) : m_cards);
			}
		}

		/// <summary>
		/// Основная карта 
		/// </summary>
		public ICard MainCard
		{
			get
			{
				ICard mainCard = null;
				if (Cards != null)
				{
					// The main card is the first active card that is not supplementary. Null when
					// there are no cards or none match.
					mainCard = Cards.Where(card => card.PAN_Active == 1 && card.SupplmntCardFlag == 0).FirstOrDefault();
				}
				return mainCard;
			}
		}
		#endregion

		#region Main Agree properties
		/// <summary>
		/// Клиентский ли это договор
		/// </summary>
		public bool IsClientAgreement
		{
			// Throws when BankProduct is null, since the product is dereferenced directly.
			get { return BankProduct.OwnerTypeID == (long)RObjectStandardTypes.Agree; }
		}

		/// <summary>
		/// Клиент
		/// </summary>
		[RValidateProperty]
		public virtual IClient Owner
		{
			get
			{
				// The cached client is reloaded whenever OwnerID no longer matches it. Product
				// owner type Agree means a Client object; any other product gives a BankClient.
				// Without an owner ID or a product, the stale cached value is returned.
				CheckLoad();

				if (m_owner == null || m_owner.ID != OwnerID)
				{
					if (OwnerID > 0 && BankProduct != null)
					{
						if (BankProduct.OwnerTypeID == (long)RObjectStandardTypes.Agree)
						{
							m_owner = REnvironment.Current.BusinessObjectFactory.GetObject(OwnerID, (long)RObjectStandardTypes.RegisteredClient) as IClient;
						}
						else
						{
							m_owner = REnvironment.Current.BusinessObjectFactory.GetObject(OwnerID, (long)RObjectStandardTypes.BankClient) as IClient;
						}
					}
				}

				return m_owner;
			}
			set
			{
				if (value == null)
				{
					m_owner = null;
					OwnerID = 0;
				}
				else
				{
					m_owner = value;
					OwnerID = m_owner.ID;
				}
			}
		}


		/// <summary>
		/// Идентификатор клиента
		/// </summary>
		[RSavedProperty("n30clid", "p_nCLID")]
		protected internal virtual decimal OwnerID
		{
			get
			{
				this.CheckLoad();
				return this.nOwnerID;
			}
			set
			{
				this.nOwnerID = value;
				this.NotifyPropertyChanged("OwnerID");
				base.RaisePropertyChanged(() => Owner);
			}

		}

		/// <summary>
		/// Дата открытия (вступления в силу)
		/// </summary>
		[RSavedProperty("n30dtst", "p_dtDTST")]
		public DateTime? AgreeSubscriptionDate
		{
			get
			{
				this.CheckLoad();
				return this.dtAgreeSubscriptionDate;
			}
			set
			{
				this.dtAgreeSubscriptionDate = value;
				this.NotifyPropertyChanged(() => AgreeSubscriptionDate);
			}
		}

		/// <summary>
		/// Дата устанавливаемого окончания действия договора: информация об истечении срока или положительная информация о пролонгации
		/// </summary>
		[RSavedProperty("n30dtef", "p_dtDTEF")]
		public DateTime? AgreeActivateDate
		{
			get
			{
				this.CheckLoad();
				return this.dtAgreeActivateDate;
			}
			set
			{
				this.dtAgreeActivateDate = value;
				this.NotifyPropertyChanged("AgreeActivateDate");
			}
		}

		/// <summary>
		/// Фактическая дата закрытия (прекращения действия) договора
		/// </summary>
		[RSavedProperty("n30dtex", "p_dtDTEX")]
		public DateTime? AgreeDeActivateDate
		{
			get
			{
				this.CheckLoad();
				return this.dtAgreeDeActivateDate;
			}
			set
			{
				this.dtAgreeDeActivateDate = value;
				this.NotifyPropertyChanged(() => AgreeDeActivateDate);
			}
		}

		/// <summary>
		/// Идентификатор департамента создания
		/// </summary>
		[RSavedProperty("n30owid", "p_nOWID")]
		internal decimal CreateDepartmentID
		{
			get
			{
				this.CheckLoad();
				return _createDepartmentID;
			}
			set
			{
				_createDepartmentID = value;
				_createDepartment = null;
				base.NotifyPropertyChanged(() => CreateDepartment);
			}
		}

		/// <summary>
		/// Департамент регистрации контракта
		/// </summary>
		[RValidateProperty]
		public IDepartment CreateDepartment
		{
			get
			{
				// Loads the department lazily when the ID is positive. A null assignment leaves
				// the old ID in place, so the next read loads that department again.
				if (_createDepartment == null && CreateDepartmentID > 0)
				{
					_createDepartment = RBusinessObjectFactory.Current.GetObject(CreateDepartmentID, typeof(IDepartment)) as IDepartment;
					NotifyPropertyChanged(() => CreateDepartment);
				}
				return _createDepartment;
			}
			set
			{
				if (_createDepartment != value)
				{
					_createDepartment = value;
					if (_createDepartment != null)
					{
						_createDepartmentID = _createDepartment.ID;
						NotifyPropertyChanged(() => CreateDepartment);
						NotifyPropertyChanged(() => CreateDepartmentID);
					}
				}
			}
		}

		/// <summary>
		/// Идентификатор департамента обслуживания
		/// </summary>
		[RSavedProperty("n30vaid", "p_nVAID")]
		internal decimal ServiceDepartmentID
		{
			get
			{
				this.CheckLoad();
				return _serviceDepartmentID;
			}
			set
			{
				_serviceDepartmentID = value;
				_serviceDepartment = null;
				base.NotifyPropertyChanged(() => ServiceDepartment);
			}
		}

		/// <summary>
		/// Банковский департамент обслуживания
		/// </summary>
		[RValidateProperty]
		public IDepartment ServiceDepartment
		{
			get
			{
				if (_serviceDepartment == null && ServiceDepartmentID > 0)
				{
					_serviceDepartment = RBusinessObjectFactory.Current.GetObject(ServiceDepartmentID, typeof(IDepartment)) as IDepartment;
					NotifyPropertyChanged(() => ServiceDepartment);
				}
				return _serviceDepartment;
			}
			set
			{
				if (_serviceDepartment != value)
				{
					_serviceDepartment = value;
					if (_serviceDepartment != null)
					{
						// Here, unlike CreateDepartment, ServiceDepartment raises its notification
						// even when null is assigned.
						_serviceDepartmentID = _serviceDepartment.ID;
					}
					NotifyPropertyChanged(() => ServiceDepartment);
				}
			}
		}

		/// <summary>
		/// ID продукт
		/// </summary>
		[RSavedProperty("n30agtp")]
		public decimal AGTP
		{
			get
			{
				this.CheckLoad();
				return this._agtp;
			}
			set
			{
				this._agtp = value;
				base.NotifyPropertyChanged(() => AGTP);
				this._bankProdict = null;
				base.NotifyPropertyChanged(() => BankProduct);
			}
		}

		/// <summary>
		/// Ссылка на банковский продукт
		/// </summary>
		[RValidateProperty]
		public virtual RProductBase BankProduct
		{
			get
			{
				// A missing product is logged and rethrown as RDBNotFoundException, which GetAgree
				// turns into a null result.
				if (this._bankProdict == null && this.AGTP > 0)
				{
					try
					{
						_bankProdict = RBusinessObjectFactory.Current.GetObject<RProductBase>((int)AGTP);
						if (!_bankProdict.IsLoaded) _bankProdict.Load();
					}
					catch (RDBNotFoundException)
					{
						REnvironment.Current.Protocol.PutDebugMessage("Банковский продукт c идентификатором " + AGTP + " не найден. ID договора " + ID);
						throw new RDBNotFoundException("Банковский продукт c идентификатором " + AGTP + " не найден.");
					}
					SetProduct();
				}

				return _bankProdict;
			}
			set
			{

				this._bankProdict = value;
				SetProduct();
			}
		}

		/// <summary>
		/// Copies the product's ID and currency into the agreement and resets the cached currency.
		/// It then re-points Summ and MinimumBalance to the new currency where they exist: both are
		/// null while the agreement has no currency. With no product, AGTP and CURC are set to 0.
		/// </summary>
		internal virtual void SetProduct()
		{
			if (this._bankProdict != null)
			{
				this._agtp = _bankProdict.ID;
				//определяем вал договора
				CURC = _bankProdict.CurrencyID;


				//бух счета договора
				var accountCollection = _bankProdict.AccountCollection;
			}
			else
			{
				AGTP = 0;
				CURC = 0;
			}
			agreeCurrency = null;
			NotifyPropertyChanged(() => AgreeCurrency);
			if (this.Summ != null)
				this.Summ.Currency = this.AgreeCurrency;
			if (this.MinimumBalance != null)
				this.MinimumBalance.Currency = this.AgreeCurrency;
			base.RaisePropertyChanged(() => BankProduct);
		}

		/// <summary>
		/// Код валюты договора
		/// </summary>
		[RSavedProperty("n30curc")]
		public decimal CURC
		{
			get
			{
				this.CheckLoad();
				return this.curc;
			}
			set
			{
				this.curc = value;
				this.agreeCurrency = null;
				NotifyPropertyChanged(() => AgreeCurrency);
				NotifyPropertyChanged(() => CURC);
			}
		}

		/// <summary>
		/// Валюта договора
		/// </summary>
		public ICurrency AgreeCurrency
		{
			get
			{
				if (this.agreeCurrency == null && this.CURC > 0)
				{
					agreeCurrency = RBusinessObjectFactory.Current.GetObject(this.CURC, typeof(ICurrency)) as ICurrency;
				}
				return this.agreeCurrency;
			}
			set
			{
				// When nothing is cached yet, only CURC is set and the object is fetched on the
				// next read. Assigning null in that case does nothing.
				if (this.agreeCurrency != null)
				{
					this.agreeCurrency = value;
					if (this.agreeCurrency != null)
					{
						this.CURC = this.agreeCurrency.ID;
					}
					else
					{
						this.CURC = 0;
					}
				}
				else if (value != null)
				{
					this.agreeCurrency = null;
					this.CURC = value.ID;
					return;
				}
				NotifyPropertyChanged(() => this.AgreeCurrency);
			}
		}

		/// <summary>
		/// Счета договора и их тарифы
		/// </summary>
		public RAgreeAccountCollection АgreeAccountCollection
		{
			get
			{
				if ((this.agreeAccountCollection == null) && (this.BankProduct != null))
				{
					agreeAccountCollection = new RAgreeAccountCollection(this);
					NotifyPropertyChanged(() => АgreeAccountCollection);
				}
				return this.agreeAccountCollection;
			}
		}

		#endregion
		#region Accounts

		/// <summary>
		/// Коллекция бухгалтерских счетов
		/// </summary>
		public IAccountCollection Accounts
		{
			get
			{
				CheckLoad();

				// Accounts are loaded as of the operational date at first access and then cached,
				// so a later change of the operational date is not reflected.
				return m_accounts ?? (m_accounts = new RAccountCollection(this) { ActualDate = REnvironment.Current.OperDate }.NowLoad());
			}
		}

		/// <summary>
		/// Коллекция всех бухгалтерских счетов (в т.ч. сохраненных, "черновых"
		/// </summary>
		public RAllAccountsCollection AllAccounts
		{
			get
			{
				CheckLoad();

				return allAccounts ?? (allAccounts = new RAllAccountsCollection(this).NowLoad());
			}
		}

		/// <summary>
		/// Основные счета
		/// </summary>
		public IAccountCollection MainAccounts
		{
			get
			{
				return m_mainAccounts ?? (m_mainAccounts = new RAccountCollection(
					Accounts.Where(account => (account.AccountType.ID == (IsClientAgreement ? 1 : 21)
					 || (account.AccountType.ParentAccountType).ID == (IsClientAgreement ? 1 : 21)))));
			}
		}
		#endregion

		/// Лимит кредитной линии CSUM
		[RSavedProperty("n30csum", "CreditLineSum")]
		public decimal? CreditLineSum
		{
			get
			{
				CheckLoad();
				return creditSum;
			}
			// Setting the raw amount drops the cached RSum and its handler, so the next
			// CreditLineSUM read rebuilds it with the new value.
			set
			{
				creditSum = value;
				if (this.u_creditLineSUM != null)
				{
					u_creditLineSUM.PropertyChanged -= new PropertyChangedEventHandler(CreditLineSUM_PropertyChanged);
					u_creditLineSUM = null;
					RaisePropertyChanged(() => CreditLineSUM);
				}
				NotifyPropertyChanged(() => CreditLineSum);
			}
		}

		/// <summary>
		/// Лимит КЛ в вале договора
		/// </summary>
		public RSum CreditLineSUM
		{
			get
			{
				if (this.u_creditLineSUM == null && this.AgreeCurrency != null)
				{
					u_creditLineSUM = new RSum(AgreeCurrency);
					u_creditLineSUM.AmountInMinimalUnit = this.CreditLineSum;
					u_creditLineSUM.PropertyChanged += new PropertyChangedEventHandler(CreditLineSUM_PropertyChanged);
				}
				return this.u_creditLineSUM;
			}
		}

		void CreditLineSUM_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Amount" || e.PropertyName == "AmountInMinimalUnit")
			{
				creditSum = u_creditLineSUM.AmountInMinimalUnit;
				NotifyPropertyChanged(() => CreditLineSum);
			}
		}

		/// код оператора (OPRI)
		[RSavedProperty("n30opri", "OperatorID")]
		public decimal OperatorID
		{
			get
			{
				this.CheckLoad();
				return this.operatorID;
			}
			set
			{
				this.operatorID = value;
				NotifyPropertyChanged(() => OperatorID);
			}
		}

		/// код договора предшественника (AGPR)
		[RSavedProperty("n30agpr", "AgreementPrevID")]
		public decimal AgreementPrevID
		{
			get
			{
				this.CheckLoad();
				return this.agreementPrevID;
			}
			set
			{
				this.agreementPrevID = value;
				NotifyPropertyChanged(() => AgreementPrevID);
			}

		}

		/// <summary>
		/// Состояние договора
		/// </summary>
		[RSavedProperty("n30scde", "Status")]
		public int StateID
		{
			get
			{
				this.CheckLoad();
				return this.status;
			}
			set
			{
				this.status = value;
				NotifyPropertyChanged(() => StateID);
			}
		}

		/// <summary>
		/// Код юридического лица
		/// </summary>
		[RSavedProperty("N30CMPC", "CompanyCode")]
		public decimal? LegalUnitCode
		{
			get
			{
				CheckLoad();
				return companyCode;
			}
			set
			{
				companyCode = value;
				NotifyPropertyChanged(() => LegalUnitCode);
				NotifyPropertyChanged(() => LegalUnit);
			}
		}

		public RLegalUnit LegalUnit
		{
			get
			{
				// The legal unit loads only when a juridical agreement with an owner exists, even
				// though the lookup itself uses only the code.
				if (_legalUnion == null && companyCode != null && JuridicalAgreement != null && JuridicalAgreement.Owner != null)
				{
					_legalUnion = RBusinessObjectFactory.Current.GetObject(LegalUnitCode.Value, RObjectStandardTypes.NaturalLegalUnit) as RLegalUnit;
				}
				return _legalUnion;
			}
			set
			{
				_legalUnion = value;
				if (value == null) companyCode = null;
				else companyCode = value.ID;
				RaisePropertyChanged(() => LegalUnit);
			}
		}

		/// <summary>
		/// Код клиент-юрлица
		/// </summary>
		[RSavedProperty("N30JAID", "JuridicalAgreementID")]
		public decimal JuridicalAgreementID
		{
			get
			{
				CheckLoad();
				return _juridicalAgreementID;
			}
			set
			{
				// Clearing through the JuridicalAgreement setter also resets the ID to 0 before
				// the new value is stored.
				JuridicalAgreement = null;
				_juridicalAgreementID = value;
				NotifyPropertyChanged(() => JuridicalAgreementID);
			}
		}

		/// <summary>
		/// юридический договор клиента(сервис лица)
		/// </summary>
		public IClientOrganizationAgree JuridicalAgreement
		{
			get
			{
				// If the typed load throws, an RServiceIndividualAgree is built from the same ID.
				if (_juridicalAgreement == null && JuridicalAgreementID != 0)
				{
					try
					{
						_juridicalAgreement = RBusinessObjectFactory.Current.GetObject(JuridicalAgreementID, typeof(IClientOrganizationAgree)) as IClientOrganizationAgree;
					}
					catch
					{
						_juridicalAgreement = new LegalAgree.RServiceIndividualAgree(JuridicalAgreementID);
					}
					NotifyPropertyChanged(() => JuridicalAgreement);
				}
				return _juridicalAgreement;
			}
			set
			{
				_juridicalAgreement = value;
				if (_juridicalAgreement != null)
				{
					_juridicalAgreementID = _juridicalAgreement.ID;
				}
				else
				{
					_juridicalAgreementID = 0;
				}
				NotifyPropertyChanged(() => JuridicalAgreementID);
			}
		}

		/// <summary>
		/// Тэг (код 8-битной битовой маски) параметров договора
		/// </summary>
		[RSavedProperty("n30tago", "ObjectTag")]
		public int? ObjectTag
		{
			get
			{
				CheckLoad();
				return objectTag;
			}
			// The cached AccessGroup is re-resolved on the next read because its ID no longer
			// matches the tag.
			set
			{
				objectTag = value;
				NotifyPropertyChanged(() => AccessGroup);
			}
		}

		/// <summary>
		/// Группы доступа
		/// </summary>
		[RValidateProperty]
		public IStandardCollectionItem AccessGroup
		{
			get
			{
				if (accessGroup == null)
				{
					if ((ObjectTag ?? 0) == 0)
					{
						accessGroup = new RStandardCollectionItem(0, "0", "<не задано>", "<не задано>");
					}
					else
					{
						accessGroup = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AgreeAccessGroup).FindByID(ObjectTag.Value);
					}
				}
				else if (accessGroup.ID != (ObjectTag ?? 0))
				{
					accessGroup = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AgreeAccessGroup).FindByID(ObjectTag.Value);
				}

				return accessGroup;
			}
			set
			{
				// A group with ID 0 clears the tag, so tag 0 and null are treated alike.
				objectTag = value.ID != 0 ? value.ID : (int?)null;
				accessGroup = value;
				NotifyPropertyChanged(() => AccessGroup);
			}
		}


		public bool IsHasRightOnWrite
		{
			get
			{
				// Agreements in state 0 are always writable; otherwise write access depends on the
				// access-group tag.
				if (StateID == 0) return true;
				else return RightsHelper.IsHasRightOnTag(RUserCollectionTypes.AgreeAccessGroup, ObjectTag);
			}
		}

		/// <summary>
		/// Лимит овердрафта о/д (OVDR)
		/// </summary>
		[RSavedProperty("n30ovdr", "Overdraft")]
		public decimal? Overdraft
		{
			get
			{
				CheckLoad();
				return overdraft;
			}
			set
			{
				overdraft = value;
				if (this.u_overdraft != null)
				{
					u_overdraft.PropertyChanged -= Ovverdraft_PropertyChanged;
					u_overdraft = null;
					RaisePropertyChanged(() => Ovverdraft);
				}
				NotifyPropertyChanged(() => Overdraft);
			}
		}

		/// <summary>
		/// Лимит  О/Д в вале договора
		/// </summary>
		public RSum Ovverdraft
		{
			get
			{
				if (this.u_overdraft == null && this.AgreeCurrency != null)
				{
					u_overdraft = new RSum(AgreeCurrency);
					u_overdraft.AmountInMinimalUnit = this.Overdraft;
					u_overdraft.PropertyChanged += Ovverdraft_PropertyChanged;

				}
				return this.u_overdraft;
			}
		}

		void Ovverdraft_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Amount" || e.PropertyName == "AmountInMinimalUnit")
			{
				overdraft = u_overdraft.AmountInMinimalUnit;
				NotifyPropertyChanged(() => Ovverdraft);
				NotifyPropertyChanged(() => Overdraft);
			}
		}

		/// <summary>
		/// Тип документа, удостоверяющего личность (DCTP)
		/// </summary>
		[RSavedProperty("n30dctp", "ClientDocumentType")]
		internal decimal? ClientDocumentType
		{
			get
			{
				CheckLoad();
				return documentType;
			}
			set
			{
				documentType = value;
				NotifyPropertyChanged(() => ClientDocumentType);
				NotifyPropertyChanged(() => DocumentType);
			}
		}


		public INaturalIdentDocType DocumentType
		{
			get
			{
				return ClientDocumentType != null ? RClientIdentDocTypeCollection.ClientIdentDocTypeCollection.Find(ClientDocumentType.Value) : null;
			}
			set
			{
				ClientDocumentType = value.ID;
			}
		}


		/// <summary>
		/// 30 число. Минимальный остаток (MINB)
		/// </summary>
		[RSavedProperty("n30minb", "MinimumBalance")]
		public decimal? minBalanse
		{
			get { return min_balance; }
			set { min_balance = value; }
		}
		/// <summary>
		/// Категория ПЗ
		/// </summary>
		public decimal? ProvisionCategory
		{
			get
			{
				this.CheckLoad();
				return this.minBalanse;
			}
			set
			{
				minBalanse = value;
				RaisePropertyChanged(() => this.ProvisionCategory);
			}
		}

		/// <summary>
		/// 30мин Минимальная сумма снятия со счета вклада (Минимальный остаток (MINB))
		/// </summary>
		public ISum MinimumBalance
		{
			get
			{
				// Built only once AgreeCurrency is set, as Summ is: the sum in minimal units needs
				// the currency.
				if (_minimumBalance == null && AgreeCurrency != null)
				{
					_minimumBalance = new RSum(AgreeCurrency, minBalanse ?? 0);
					_minimumBalance.PropertyChanged += new PropertyChangedEventHandler(_minimumBalance_PropertyChanged);
				}
				return _minimumBalance;
			}
		}

		void _minimumBalance_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Amount" || e.PropertyName == "AmountInMinimalUnit")
			{
				minBalanse = MinimumBalance.AmountInMinimalUnit;
				RaisePropertyChanged(() => this.MinimumBalance);
			}
		}

		/// <summary>
		/// Минимальная сумма (Сумма договора в вв0алюте договора) (MIND)
		/// </summary>
		[RSavedProperty("n30mind", "sum")]
		public decimal? SumMIND
		{
			get
			{
				CheckLoad();
				return sumMIND;
			}
			set
			{
				sumMIND = value;
				if (_summ != null)
				{
					_summ.PropertyChanged -= _summ_PropertyChanged;
					_summ = null;
					RaisePropertyChanged(() => this.Summ);
				}
				NotifyPropertyChanged(() => this.SumMIND);
			}
		}

		/// <summary>
		/// Минимальная сумма (Сумма договора в вв0алюте договора) (MIND)
		/// </summary>
		public ISum Summ
		{
			get
			{
				// Summ is null while AgreeCurrency is null.
				if (_summ == null && AgreeCurrency != null)
				{
					_summ = new RSum(AgreeCurrency);
					_summ.AmountInMinimalUnit = this.SumMIND;
					_summ.PropertyChanged += new PropertyChangedEventHandler(_summ_PropertyChanged);
				}
				return _summ;
			}
		}

		void _summ_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Amount" || e.PropertyName == "AmountInMinimalUnit")
			{
				sumMIND = _summ.AmountInMinimalUnit;
				NotifyPropertyChanged(() => Summ);
				NotifyPropertyChanged(() => SumMIND);
			}
		}

		/// <summary>
		/// Значение гипотезы 2.3
		/// </summary>
		[RSavedProperty("n30frid", "FileReceiveID")]
		public decimal? FileReceiveID
		{
			get
			{
				CheckLoad();
				return fileReceiveID;
			}
			set
			{
				fileReceiveID = value;
				NotifyPropertyChanged(() => FileReceiveID);
			}
		}

		/// <summary>
		/// Дата окончания действия договора 
		/// </summary>
		[RSavedProperty("n30dend", "DateEnd")]
		public DateTime DateEnd
		{
			get
			{
				CheckLoad();
				return dateEnd;
			}
			set
			{
				dateEnd = value;
				NotifyPropertyChanged(() => DateEnd);
			}
		}

		/// <summary>
		/// Комметарии
		/// </summary>
		[RSavedProperty("n30comm", "Comment")]
		public string Comment
		{
			get
			{
				CheckLoad();
				return comment;
			}
			set
			{
				comment = value;
				NotifyPropertyChanged(() => Comment);
			}
		}

		/// <summary>
		/// Дата предоставления лимита КЛ (OVEF)
		/// </summary>
		[RSavedProperty("n30ovef", "OverdraftDateEffective")]
		public DateTime? OverdraftDateEffective
		{
			get
			{
				CheckLoad();
				return overdraftDateEffective;
			}
			set
			{
				overdraftDateEffective = value;
				NotifyPropertyChanged(() => OverdraftDateEffective);
			}
		}

		/// <summary>
		/// Срок предоставления лимита КЛ OVEX
		/// </summary>
		[RSavedProperty("n30ovex", "OverdraftDateExpiration")]
		public DateTime? OverdraftDateExpiration
		{
			get
			{
				CheckLoad();
				return overdraftDateExpiration;
			}
			set
			{
				overdraftDateExpiration = value;
				NotifyPropertyChanged(() => OverdraftDateExpiration);
			}
		}

		/// <summary>
		/// Число отсрочки по выплатам OFFL
		/// </summary>
		[RSavedProperty("n30dofo", "DelayOfOutstanding")]
		public decimal DelayOfOutstanding
		{
			get
			{
				CheckLoad();
				return delayOfOutstanding;
			}
			set
			{
				delayOfOutstanding = value;
				NotifyPropertyChanged(() => DelayOfOutstanding);
			}
		}

		/// <summary>
		/// количество пролонгаций PLCN
		/// </summary>
		[RSavedProperty("n30plcn", "ProlongationCount")]
		public decimal? ProlongationCount
		{
			get
			{
				CheckLoad();
				return prolongationCount;
			}
			set
			{
				prolongationCount = value;
				NotifyPropertyChanged(() => ProlongationCount);
			}
		}

		/// <summary>
		/// Ссылка на источник данных SOID
		/// </summary>
		[RSavedProperty("n30soid", "SourceId")]
		public decimal? SourceId
		{
			get
			{
				CheckLoad();
				return sourceId;
			}
			set
			{
				sourceId = value;
				NotifyPropertyChanged(() => SourceId);
			}
		}

		/// <summary>
		/// идентификатор следующей версии актуализированного 1130-го договора APNX
		/// </summary>
		[RSavedProperty("n30apnx", "AgreementProductNextCode")]
		public decimal? AgreementProductNextCode
		{
			get
			{
				CheckLoad();
				return agreementProductNextCode;
			}
			set
			{
				agreementProductNextCode = value;
				NotifyPropertyChanged(() => AgreementProductNextCode);
			}
		}

		/// <summary>
		/// номер лимита, по которому выдается разовая ссуда IDLM
		/// </summary>
		[RSavedProperty("n30idlm", "IDLimit")]
		public string IDLimit
		{
			get
			{
				CheckLoad();
				return iDLimit;
			}
			set
			{
				iDLimit = value;
				NotifyPropertyChanged(() => IDLimit);
			}
		}

		/// <summary>
		/// базовый процент BSPR
		/// </summary>
		[RSavedProperty("n30bspr", "BaseProcent")]
		public decimal? BaseProcent
		{
			get
			{
				CheckLoad();
				return baseProcent;
			}
			set
			{
				baseProcent = value;
				NotifyPropertyChanged(() => BaseProcent);
			}
		}

		/// <summary>
		/// введенная оператором разница между датой начала очередного периода изменения процентной ставки и датой повышения базовой ставки PFDD
		/// </summary>
		[RSavedProperty("n30pfdd", "PeriodOfFixDayDiff")]
		public decimal PeriodOfFixDayDiff
		{
			get
			{
				CheckLoad();
				return periodOfFixDayDiff;
			}
			set
			{
				periodOfFixDayDiff = value;
				NotifyPropertyChanged(() => PeriodOfFixDayDiff);
			}
		}

		/// <summary>
		/// ссылка на заявку OBID
		/// </summary>
		[RSavedProperty("n30obid", "RequestId")]
		public decimal RequestId
		{
			get
			{
				CheckLoad();
				return requestId;
			}
			set
			{
				requestId = value;
				NotifyPropertyChanged(() => RequestId);
			}
		}


		/// <summary>
		/// код сделки, по которой начисляются проценты N30NTOC
		/// </summary>
		[RSavedProperty("n30ntoc", "NonTradeOperationCode")]
		public string NonTradeOperationCode
		{
			get
			{
				CheckLoad();
				return nonTradeOperationCode;
			}
			set
			{
				nonTradeOperationCode = value;
				NotifyPropertyChanged(() => NonTradeOperationCode);
			}
		}

		/// <summary>
		///эл. G30... Требуемый процент обеспечения для поддержания маржинальности%
		/// </summary>
		[RSavedProperty("n30mmrp", "МaintenanceМarginRequirementPercentage")]
		public decimal? МaintenanceМarginRequirementPercentage
		{
			get
			{
				base.CheckLoad();
				return maintenanceMarginRequirementPercentage;
			}
			set
			{
				maintenanceMarginRequirementPercentage = value;
				NotifyPropertyChanged(() => МaintenanceМarginRequirementPercentage);
			}
		}
		#endregion

		#region прочие объекты

		/// <summary>
		/// Код аттрибута схемы продукта
		/// </summary>
		public long ProductTpid
		{
			get
			{
				CheckLoad();
				return _productTpid ?? 0;
			}
			set
			{
				_productTpid = value;
				RaisePropertyChanged(() => ProductTpid);
			}
		}

		/// <summary>
		/// Требуется ли сохранение (в т.ч. изменены счета договора)
		/// </summary>
		public override bool NeedToSave
		{
			get
			{
				// Account changes count only once the account collection has been created.
				return base.NeedToSave || (agreeAccountCollection != null && АgreeAccountCollection.Changed);
			}
		}

		#endregion


		#region Гибридный объект

		private System.Nullable<bool> _isConstructorsAgree = null;

		/// <summary>
		/// The result is cached, and it is true when the product's metadata structure has the
		/// is_vip_client attribute. Throws when BankProduct is null.
		/// </summary>
		public bool IsConstructorAgree 
		{ 
			get
            {
				if(!_isConstructorsAgree.HasValue)
                {
                    decimal id;
                    if(New) id = 0;
                    else id = ID;
					var objSer = new QUARATOR.Common.RStructureBaseObject(BankProduct.MetaDataID, ObjectUsingMode.Default) { New = true };

					IAttributeValue attr;
					if(objSer.TryGetValue(QUARATOR.Business.TypeManager.AttributeSystemName.is_vip_client, out attr))
                    {
						_isConstructorsAgree = true;
					} 
					else
                    {
						_isConstructorsAgree = false;
					}

                }

				return _isConstructorsAgree ?? false;
			}
			set
            {
				_isConstructorsAgree = value;
				RaisePropertyChanged(() => _isConstructorsAgree);
			}

		}
		/// <summary>
		/// Объект опций договора
		/// </summary>
		public RProductOption BankProductOption
		{
			get
			{
				if (bankProductOption == null)
				{
					// Options are built once from the XML string current at first access. Later
					// XMLOptionString changes do not rebuild them.
					bankProductOption = new RProductOption(
						New ? 0 : ID,
						New,
						BankProduct, ObjectUsingMode.Default,
						XMLOptionString
						);
				}

				return bankProductOption;
			}
		}

		/// <summary>
		/// xml строка опций договора
		/// </summary>
		public string XMLOptionString
		{
			get
			{
				return _xmlOptionString;
			}
			set
			{
				_xmlOptionString = value;
				RaisePropertyChanged(() => XMLOptionString);
			}
		}

		/// <summary>
		/// Аггрегированная колл-ция. Как минимум субдоговоры
		/// </summary>
		public RSubAgreeCollection SubAgreeCollection
		{
			get
			{
				if (_subAgreeCollection == null)
				{
					_subAgreeCollection = new RSubAgreeCollection(this);
				}
				return _subAgreeCollection;
			}
		}
		#endregion

		#region Реализация интерфейса IBaseAgree
		/// <summary>
		/// Юридические лица
		/// </summary>
		ILegalUnit IBaseAgree.LegalUnit
		{
			get { return LegalUnit; }
		}

		IProductBase IBaseAgree.BankProduct
		{
			get { return BankProduct; }
		}
		#endregion

		#region IThirdPartyRightsDocumentAgree
		//методы для работы с документами доверенности	 и завещания 
		public IList<ITrust> TrustList
		{
			// Each of these lists calls LinkedDocuments on every access, which loads every linked
			// document again.
			get
			{
				return LinkedDocuments.Where(document => document.TypeID == (long)RObjectStandardTypes.Trust).Select(trust => trust as ITrust).ToList();
			}
		}
		public IList<ITestament> TestamentList
		{
			get
			{
				return LinkedDocuments.Where(document => document.TypeID == (long)RObjectStandardTypes.Testament).Select(trust => trust as ITestament).ToList();
			}
		}
		public IList<INotarialTestamentDocument> NotarialTestamentList
		{
			get
			{
				return LinkedDocuments.Where(document => document.TypeID == (long)RObjectStandardTypes.NotarialTestamentDocuments).Select(trust => trust as INotarialTestamentDocument).ToList();
			}
		}

		public INominalAccountDocumentCollection NominalAccountDocuments
		{
			get
			{
				CheckLoad();
				// Nominal-account documents are fetched only for a saved agreement and then
				// cached.
				if (nominalAccountDocuments == null && ID != 0)
				{
					nominalAccountDocuments = REnvironment.Current.SystemPreferences.AgreeDocumentManager.GetAgreeNominalAccountDocuments(this);
				}

				return nominalAccountDocuments;
			}
		}
		#endregion

		public RBaseAgree(decimal id) : base(id) { }
		public RBaseAgree()	{ }
		public RBaseAgree(bool bNew) : base(bNew) { }
		public RBaseAgree(decimal p_nID, long p_nTypeID) : base(p_nID, p_nTypeID, string.Empty) { }

		#region Save/Load

		protected override void VirtLoad(IRSaveProvider pConnection)
		{

			try
			{
				base.VirtLoad(pConnection);
			}
			catch (RGeneralException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw new Exception("Не найден договор с ID =" + this.ID + "  " + ex);
			}
		}

		/// <summary>
		/// New agreements are created first so that ID is known. Their account and tariff rows are
		/// then marked new so the collection inserts them under that ID. Only changed agreements
		/// are modified.
		/// </summary>
		protected override void VirtSave(IRSaveProvider pConnection)
		{
			NeedUserValidate = true;

			if (New)
			{
				Create(pConnection, false);
				foreach (RAgreeAccount agreeAccount in АgreeAccountCollection)
				{
					agreeAccount.New = true;
					if (agreeAccount.Tariffs != null)
					{
						foreach (RTarif tarif in agreeAccount.Tariffs)
						{
							tarif.New = true;
						}
					}
				}
			}
			else if (this.Changed)
			{
				Modify(pConnection);
			}

			// Account links are saved on every save, even when the agreement itself has not
			// changed.
			АgreeAccountCollection.Save(pConnection);
			// So are a nominal account's beneficiary documents, where they were read.
			if (nominalAccountDocuments != null)
				nominalAccountDocuments.Save(pConnection);

			// Lets subclasses that override VirtSave reach the base save without running this
			// class's create, modify and account steps.
			baseVirtSave(pConnection);
		}

		protected void baseVirtSave(IRSaveProvider pConnection)
		{
			base.VirtSave(pConnection);
		}

		protected virtual void Modify(IRSaveProvider pConnection)
		{
			var adapter = new ModifyDepositAgreeAdapter(this, pConnection);
			adapter.Execute(pConnection);
			// Modify can change ID to whatever the procedure returns.
			ID = adapter.ID;
		}


		#region Исполнение процедуры создания договора


		/// <summary>
		/// Calls the create procedure. When the adapter returns no ID, ID becomes 0, and a
		/// non-empty P_ERROR is turned into RGeneralException after ID has already been set.
		/// </summary>
		public virtual void Create(IRSaveProvider pConnection, bool createSubObj)
		{
			var adapter = new CreateDepositAgreeAdapter(this, pConnection);
			adapter.CreateSubObj = createSubObj? 1 : 0;
			try
			{
				adapter.Execute(pConnection);
				if (adapter.ID != null) this.ID = adapter.ID.Value;
				else this.ID = 0;

				if (!String.IsNullOrEmpty(adapter.P_ERROR))
				{
					throw new RGeneralException(new RErrorCollection(adapter.P_ERROR, adapter.P_ERROR_PARAM));
				}

			}
			catch (RDBSavedException ex)
			{
				throw ex;
			}
			catch (RGeneralException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		#endregion



		protected override void Initialize()
		{
			base.Initialize();
			SetTypeID(RObjectStandardTypes.Agree);
		}


		/// <summary>
		/// Принадлежит ли клиенту договор
		/// </summary>
		/// <param name="agreeID">Идентификатор договора</param>
		/// <param name="clientID">Идентификатор клиента</param>
		/// <param name="clientTypeID">Идентификатор типа клиента</param>
		/// <returns></returns>
		public static bool DoesBelongToClient(decimal agreeID, decimal clientID, decimal clientTypeID)
		{
			var service = new DoesAgreeBelongToClientService(agreeID, clientID, clientTypeID);
			service.Execute();
			var result = service.Result == 1;
			//проверка завершена
			return result;
		}
		#endregion

		/// <summary>
		/// Collects documents linked to this agreement from both directions: links where the
		/// document is the member and links where it is the owner. A document linked both ways
		/// appears twice.
		/// </summary>
		public IList<IDocument> LinkedDocuments
		{
			get
			{
				var documentType = RTypePull.GetMetadataType(RObjectStandardTypes.Document);

				// Декларации, в которые входит данный договор, относящиеся к типу документов
				var documentDeclaration = ObjectLinkCollection.Where(link => RTypePull.GetTypeDeclaration(link.Member.TypeID).IsInheritsFrom(documentType)).Select(linkmemberdoc => RBusinessObjectFactory.Current.GetObject(linkmemberdoc.Member.ID, linkmemberdoc.Member.TypeID) as IDocument).ToList();
				var documentOwer = ObjectLinkCollection.Where(link => RTypePull.GetTypeDeclaration(link.Owner.TypeID).IsInheritsFrom(documentType)).Select(linkmemberdoc => RBusinessObjectFactory.Current.GetObject(linkmemberdoc.Owner.ID, linkmemberdoc.Owner.TypeID) as IDocument).ToList();

				return documentDeclaration.Concat(documentOwer).ToList();
			}
		}


		public void ChangeAgreeDocumentType(INaturalIdentDocType newDocumentType)
		{
			// Compares by reference, so an equal type from another lookup still triggers the
			// service.
			if (newDocumentType != DocumentType)
			{
				var service = new RChangeAgreeDocumentType(this, newDocumentType);
				service.Execute();
			}
		}

		/// <summary>
		/// Сохранениие виртуальной таблицы N30
		/// </summary>
		public void SaveVirtualTableN30()
		{
			if (IsLoaded)
			{
				REnvironment.Current.Protocol.PutDebugMessage("Формирование виртуальной таблицы N30");

				var p_nErmbPar = new RCearVirtualTablesAdapter();

				p_nErmbPar.Execute();

				RMakeVirtualTablesAdapter adapter = new RMakeVirtualTablesAdapter(
					AGTP,
					OwnerID,
					ID,
					CURC,
					CreateDepartmentID);

				adapter.setAdditionalParams(
					ID,
					AGTP,
					OwnerID,
					AgreeSubscriptionDate,
					AgreeActivateDate,
					AgreeDeActivateDate,
					CURC,
					OperatorID,
					AgreementPrevID,
					StateID,
					BaseProcent,
					CreateDepartmentID,
					LegalUnitCode,
					AccessGroup.ID,
					Overdraft,
					ClientDocumentType,
					minBalanse, // MINB При событии добавления/рефактирования договоров депозита в виртуальную таблицу и в N30 - заносится МинимальныйОстаток
					SumMIND,
					CreditLineSum,
					FileReceiveID,
					TypeID,
					ServiceDepartmentID,
					JuridicalAgreementID,
					Name,
					DateEnd,
					Comment,
					OverdraftDateEffective,
					OverdraftDateExpiration,
					DelayOfOutstanding,
					ProlongationCount,
					SourceId,
					AgreementProductNextCode,
					IDLimit,
					PeriodOfFixDayDiff,
					RequestId,
					NonTradeOperationCode
					);

				adapter.Execute();
			}
		}




		// Сохранить виртуальные таблицы в соотв. со схемой
		public virtual void SaveVirtualTables(IScriptState scriptState)
		{
			if (IsLoaded)
			{
				//заполнение N30
				SaveVirtualTableN30();

				//Очистить таблицу доп. информации
				AddInfoClearVirtualService clearService = new AddInfoClearVirtualService();
				clearService.Execute();

				//Заполнить таблицу доп. инфы
				AddInfoSaveVirtualService saveService = new AddInfoSaveVirtualService(this);

				IType t = RTypePull.GetTypeDeclaration(TypeID);
				var sameAttrList = t.AllAttributes.Where(p => p.IsHasDopInfoRealization).ToList();
				IAttributeValue av;
				foreach (IAttribute srcAttr in sameAttrList)
				{
					if (TryGetValue(srcAttr, out av) && !av.IsEmpty)
					{
						saveService.Attr = av;
						saveService.Execute();
					}
				}
				// This runs once more after the loop, with Attr still holding the last value set,
				// or unset when no attribute qualified.
				saveService.Execute();
			}
		}

		/// <summary>
		/// Получить доначисленную сумму для договоров с внешними условиями
		/// </summary>
		/// <param name="date">На дату</param>
		/// <returns></returns>
		public ISum GetAddSum(DateTime date)
		{
			using (REnvironment.Current.SaveProviderPool.GetProvider())
			{
				try
				{
					var adapter = new RGetAddSumAdapter(ID, date);
					adapter.Execute();

					return new RSum(AgreeCurrency, adapter.SUMM);
				}
				catch (RGeneralException ex)
				{
					throw ex;
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Получить минимальный неснижаемый остаток по вкладу
		/// </summary>
		/// <returns></returns>
		public ISum GetMinDepositBalance()
		{
			using (REnvironment.Current.SaveProviderPool.GetProvider())
			{
				try
				{
					var adapter = new RGetMinDepositBalanceAdapter(ID);
					adapter.Execute();

					return new RSum(AgreeCurrency, adapter.SUMM);
				}
				catch (RGeneralException ex)
				{
					throw ex;
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Builds the agreement number from the product template and the given link IDs. It runs
		/// only in edit mode, and a procedure error is recorded as a validation error on Name
		/// instead of being thrown.
		/// </summary>
		public virtual void MakeAgreeNumber(decimal AgreeId_MainLink, decimal AgreeId_CloseLink, DateTime operDate)
		{

			if (IsEditMode)
			{
				try
				{
					// Variables are passed as NAME^value^ pairs, and the last pair has no trailing
					// separator. A null LegalUnitCode gives an empty value.
					string sVars = string.Empty;
					sVars += "OBJ_ID^" + ID + "^";
					sVars += "MBID^" + ID + "^";
					sVars += "LinkOBJ_ID^" + AgreeId_MainLink + "^";
					sVars += "Link_AGID'^" + AgreeId_CloseLink + "^";
					sVars += "PereZak_AGID^" + AgreeId_CloseLink + "^";
					sVars += "CMPC^" + LegalUnitCode + "^";
					sVars += "CLID^" + OwnerID + "^";
					sVars += "AGTP^" + AGTP + "^";
					// CreateDepartment must be set here, or this line throws
					// NullReferenceException, which is rethrown rather than recorded on Name.
					sVars += "OWID^" + CreateDepartment.ID + "^";
					sVars += "JAID^" + JuridicalAgreementID + "^";
					sVars += "BACP^" + BankProduct.TypicalAgreeCategoryID;

					// The adapter is created once and reused, so its operation date and template
					// come from the first call. Later calls replace only the variable list and
					// reset the error outputs.
					if (m_changeAgreeNumberAdapter == null)
						m_changeAgreeNumberAdapter = new RChangeAgreeNumberAdapter(operDate, sVars, BankProduct.AgreeNumberTemplate);
					m_changeAgreeNumberAdapter.P_ERROR = null;
					m_changeAgreeNumberAdapter.P_ERROR_PARAM = null;
					m_changeAgreeNumberAdapter.sVarList = sVars;

					m_changeAgreeNumberAdapter.Execute();


					if (!String.IsNullOrEmpty(m_changeAgreeNumberAdapter.P_ERROR))
					{
						throw new RGeneralException(new RErrorCollection(m_changeAgreeNumberAdapter.P_ERROR, m_changeAgreeNumberAdapter.P_ERROR_PARAM));
					}

					Name = m_changeAgreeNumberAdapter.sOut;
				}
				catch (RGeneralException ex)
				{
					AddError("Name", ex.Message);
				}
				catch (Exception)
				{
					throw;
				}
			}
		}

/// <summary>
/// Фабрика договоров для опций пакетов
/// </summary>
/// <param name="id"></param>
/// <returns></returns>
		public static RBaseAgree GetAgree(decimal id)
		{
			RBaseAgree agree = null;
			// Stays -1 when the query returns no row, so the method ends in the unmapped-category
			// exception.
			decimal agreeType = -1;
			try
			{
				var baseAgree = new RBaseAgree(id);
				var agreeCategoryID = baseAgree.BankProduct.TypicalAgreeCategoryID.Value;
				var parentTypeID = baseAgree.BankProduct.OwnerTypeID;
				baseAgree = null;
				string sql = "select type_manager.ConvertBACP2ParentTypeID(:p_nBACP,:p_nBaseTypeID) from dual";
				var bSql = new RBaseCommand(sql);
				bSql.Parameters.Add("p_nBACP", agreeCategoryID);
				bSql.Parameters.Add("p_nBaseTypeID", parentTypeID);
				using (var conn = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					using (var reader = conn.ExecuteReader(bSql.SQL, bSql.Parameters))
					{
						if (reader.Read())
						{
							var obj = reader[0];
							if (obj != null) agreeType = Convert.ToDecimal(obj);
						}
					}
				}

				if (agreeType == 759)//депозит ФЛ
				{
					agree = new RClientDepositAgree(id);
				}
				else if (agreeType == 770)//Кредит ФЛ
				{
					agree = new RClientCreditAgree(id);
					// A client credit whose product is a credit line is replaced by
					// RCreditLineAgree, and agreeType becomes 1111 so it no longer matches the
					// code the database returned.
					if (((RClientCreditAgree)agree).BankProduct.CreditProductPart.IsCreditLine)
					{
						agree = new RCreditLineAgree(id);
						agreeType = 1111;
					}
				}
				else if (agreeType == 819)//Кредит ЮЛ Транш КЛ
				{
					agree = new RLegalCreditTranshLineAgree(id);
				}
				else if (agreeType == 830)//Овердрафт по вкладу
				{
					agree = new RDepositOverdraftAgree(id);
				}
				else if (agreeType == 831)//Подключение свободного лимита
				{
					agree = new ROverdraftAgree(id);
				}
				else if (agreeType == 832)//Технический овердрафт
				{
					agree = new RTechnicalOverdraft(id);
				}
				else if (agreeType == 836)// страхование по кредитам ФЛ
				{
					agree = new RInsuranceAgree(id);
				}
				else if (agreeType == 828)// Формирование резерва на возможные потери по ссудам для Ф/Ю
				{
					agree = new RProvisionAgree(id);
				}
				else if (agreeType == 818)// Формирование резерва на возможные потери по Гарантиям, аккредетивам, авалям, подтвержденным аккредетивам на риск иностранного обязательства
				{
					agree = new RLegalProvisionAgree(id);
				}
				else if (agreeType == 835)//Подключение клиента к системе Добровольного страхования
				{
					agree = new RSafeCustodyPreciousIngotsAgree(id);
				}
				else if (agreeType == 834)//Аренда банковской ячейки
				{
					agree = new RPurchaseAndSalePreciousIngotsAgree(id);
				}
				else if (agreeType == 833)//Хранение ценностей(сейф)
				{
					agree = new RRentBankCellAgree(id);
				}
				else if (agreeType == 801)//КО-Договор ЮЛ
				{
					agree = new LegalAgree.RKOLegalAgree(id);
				}
				else if (agreeType == 808)//Банковское обслуживание криптографическая транспортировка по обмену конфиденциальной информацией КС
				{
					agree = new LegalAgree.RCorrespondentRelationshipAgree(id);
				}
				else if (agreeType == 829)//Кредит ЮЛ ТКЛ Т
				{
					agree = new RCreditTranshLineAgree(id);
				}
				else if (agreeType == 820)//Депозит ЮЛ
				{
					agree = new LegalAgree.RLegalDepositAgree(id);
				}
				else if (agreeType == 816)//Кредит ЮЛ
				{
					agree = new LegalAgree.RLegalCreditAgree(id);
					// A legal credit whose product is a credit line is replaced by
					// RLegalCreditLineAgree, with agreeType set to 2222 in the same way as 1111
					// for client credits.
					if (((LegalAgree.RLegalCreditAgree)agree).BankProduct.CreditProductPart.IsCreditLine)
					{
						agree = new LegalAgree.RLegalCreditLineAgree(id);
						agreeType = 2222;
					}
				}
				else if (agreeType == 812)//заявление на перевод без открытия счета для оплаты переводы (платежи в пользу юрлиц и ИП С МЗ
				{
					agree = new LegalAgree.RUtilityPaymentAgree(id);
				}
				else if (agreeType == 814)//Предоставление портфеля целевых ссуд
				{
					agree = new LegalAgree.RPortfolioLoansAgree(id);
				}
				else if (agreeType == 813)// обслуживание физ лиц - Страховые компании
				{
					agree = new LegalAgree.RServiceIndividualAgree(id);
				}
				else if (agreeType == 811)//договор о платежах по банковским картам Мерчант
				{
					agree = new LegalAgree.RPaymentMerchantAgree(id);
				}
				else if (agreeType == 810)//договор о порядке взаимодействия в процессинговом и расчетном центрах (МПС2)
				{
					agree = new LegalAgree.RChildPaymentSystemAgree(id);
				}
				else if (agreeType == 809)//договор о порядке взаимодействия в процессинговом и расчетном центрах (МПС1)
				{
					agree = new LegalAgree.RParentPaymentSystemAgree(id);
				}
				else if (agreeType == 815)//Операционное обслуживание при осуществлении переводов без открытия банковских счетов
				{
					agree = new LegalAgree.RMoneyTransferAgree(id);
				}
				else if (agreeType == 1012)//Кредит МБК ЮЛ ТКЛ Т
				{
					agree = new RLegalCreditMBKTranshAgree(id);
				}
				else if (agreeType == 1005)//МБК
				{
					agree = new LegalAgree.RLegalCreditLineMBKAgree(id);
				}
				else if (agreeType == 1014)// Кредит МБК Транш (ВАЛ)
				{
					agree = new RLegalCreditMBKTranshAgree(id);
				}
				else if (agreeType == 1013)// Кредит МБК Транш Руб
				{
					agree = new LegalAgree.RLegalCreditLineMBKAgree(id);
				}
				else if (agreeType == 1091)
				{
					agree = new LegalAgree.RLegalAgree(id);
				}
				else if (agreeType == 817)//Выдача гарантий
				{
					agree = new LegalAgree.RBankGuaranteeAgree(id);
				}
				else if (agreeType == 827)//Договор страхования ЮЛ
				{
					agree = new LegalAgree.RLegalInsuranceAgree(id);
				}
				else if (agreeType == 825)//Ведение внешних счетов
				{
					agree = new LegalAgree.RLegalAgree(id);
				}
				else
					throw new Exception("Не удалось получить договор для категории продукта:" + agreeCategoryID + " и для клиента типа:" + parentTypeID);
			}
			catch (RDBNotFoundException)
			{
				return null;
			}
			catch (RGeneralException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return agree;
		}

		/// <summary>
		/// Builds an agreement of the subtype mapped from the product category and client type, new
		/// when id is 0 and loaded by id otherwise. Unlike GetAgree, type 823 is handled here, and
		/// types 1091 and 825 create RLegalAgreeBase rather than RLegalAgree. agreeType returns the
		/// mapped code, or 1111 or 2222 when a client or legal credit product is a credit line.
		/// </summary>
		public static RBaseAgree CreateAgree(RProductBase product, out decimal agreeType, RBaseAgree mainAgree, decimal id = 0)
		{
			RBaseAgree agree = null;
			try
			{
				var agreeCategoryID = product.TypicalAgreeCategoryID.Value;
				var parentTypeID = product.OwnerTypeID;
				string sql = "select type_manager.ConvertBACP2ParentTypeID(:p_nBACP,:p_nBaseTypeID) from dual";
				var bSql = new RBaseCommand(sql);
				bSql.Parameters.Add("p_nBACP", agreeCategoryID);
				bSql.Parameters.Add("p_nBaseTypeID", parentTypeID);
				agreeType = -1;
				using (var conn = REnvironment.Current.SaveProviderPool.GetProvider())
				{
					using (var reader = conn.ExecuteReader(bSql.SQL, bSql.Parameters))
					{
						if (reader.Read())
						{
							var obj = reader[0];
							if (obj != null) agreeType = Convert.ToDecimal(obj);
						}
					}
				}

				if (agreeType == 759)//депозит ФЛ
				{
					if (id == 0) agree = new RClientDepositAgree(true);
					else agree = new RClientDepositAgree(id);
				}
				else if (agreeType == 770)//Кредит ФЛ
				{
					if (!product.CreditProductPart.IsCreditLine)
					{
						if (id == 0) agree = new RClientCreditAgree(true);
						else agree = new RClientCreditAgree(id);
					}
					else
					{
						if (id == 0) agree = new RCreditLineAgree(true);
						else agree = new RCreditLineAgree(id);
						agreeType = 1111;
					}

				}
				else if (agreeType == 819)//Кредит ЮЛ Транш КЛ
				{
					if (id == 0) agree = new RLegalCreditTranshLineAgree(mainAgree, product);
					else agree = new RLegalCreditTranshLineAgree(id);
				}
				else if (agreeType == 830)//Овердрафт по вкладу
				{
					if (id == 0) agree = new RDepositOverdraftAgree(true);
					else agree = new RDepositOverdraftAgree(id);
				}
				else if (agreeType == 831)//Подключение свободного лимита
				{
					if (id == 0) agree = new ROverdraftAgree(mainAgree, product);
					else agree = new ROverdraftAgree(id);

				}
				else if (agreeType == 832)//Технический овердрафт
				{
					if (id == 0) agree = new RTechnicalOverdraft(mainAgree, product);
					else agree = new RTechnicalOverdraft(id);
				}
				else if (agreeType == 836)// страхование по кредитам ФЛ
				{
					if (id == 0) agree = new RInsuranceAgree(mainAgree, product);
					else agree = new RInsuranceAgree(id);
				}
				else if (agreeType == 828)// Формирование резерва на возможные потери по ссудам для Ф/Ю
				{
					if (id == 0) agree = new RProvisionAgree(mainAgree, product);
					else agree = new RProvisionAgree(id);
				}
				else if (agreeType == 818)// Формирование резерва на возможные потери по Гарантиям, аккредетивам, авалям, подтвержденным аккредетивам на риск иностранного обязательства
				{
					if (id == 0) agree = new RLegalProvisionAgree(mainAgree, product);
					else agree = new RLegalProvisionAgree(id);
				}
				else if (agreeType == 835)//Подключение клиента к системе Добровольного страхования
				{
					if (id == 0) agree = new RSafeCustodyPreciousIngotsAgree(true);
					else agree = new RSafeCustodyPreciousIngotsAgree(id);

				}
				else if (agreeType == 834)//Аренда банковской ячейки
				{
					if (id == 0) agree = new RPurchaseAndSalePreciousIngotsAgree(true);
					else agree = new RPurchaseAndSalePreciousIngotsAgree(id);
				}
				else if (agreeType == 833)//Хранение ценностей(сейф)
				{
					if (id == 0) agree = new RRentBankCellAgree(true);
					else agree = new RRentBankCellAgree(id);

				}
				else if (agreeType == 823)//КО-Агент ЮЛ
				{
					if (id == 0) agree = new LegalAgree.RRentBankCellLegalAgree(true);
					else agree = new LegalAgree.RRentBankCellLegalAgree(id);
				}
				else if (agreeType == 801)//КО-Договор ЮЛ
				{
					if (id == 0) agree = new LegalAgree.RKOLegalAgree(true);
					else agree = new LegalAgree.RKOLegalAgree(id);
				}
				else if (agreeType == 808)//Банковское обслуживание криптографическая транспортировка по обмену конфиденциальной информацией КС
				{
					if (id == 0) agree = new LegalAgree.RCorrespondentRelationshipAgree(true);
					else agree = new LegalAgree.RCorrespondentRelationshipAgree(id);
				}
				else if (agreeType == 829)//Кредит ЮЛ ТКЛ ТКЛ
				{
					if (id == 0) agree = new RCreditTranshLineAgree(mainAgree, product);
					else agree = new RCreditTranshLineAgree(id);
				}
				else if (agreeType == 820)//Депозит ЮЛ
				{
					if (id == 0) agree = new LegalAgree.RLegalDepositAgree(true);
					else agree = new LegalAgree.RLegalDepositAgree(id);
				}
				else if (agreeType == 816)//Кредит ЮЛ
				{
					if (!product.CreditProductPart.IsCreditLine)
					{
						if (id == 0) agree = new LegalAgree.RLegalCreditAgree(true);
						else agree = new LegalAgree.RLegalCreditAgree(id);
					}
					else
					{
						if (id == 0) agree = new LegalAgree.RLegalCreditLineAgree(true);
						else agree = new LegalAgree.RLegalCreditLineAgree(id);
						agreeType = 2222;
					}
				}
				else if (agreeType == 812)//заявление на перевод без открытия счета для оплаты переводы (платежи в пользу юрлиц и ИП С МЗ
				{
					if (id == 0) agree = new LegalAgree.RUtilityPaymentAgree(true);
					else agree = new LegalAgree.RUtilityPaymentAgree(id);
				}
				else if (agreeType == 814)//Предоставление портфеля целевых ссуд
				{
					if (id == 0) agree = new LegalAgree.RPortfolioLoansAgree(true);
					else agree = new LegalAgree.RPortfolioLoansAgree(id);
				}
				else if (agreeType == 813)// обслуживание физ лиц - Страховые компании
				{
					if (id == 0) agree = new LegalAgree.RServiceIndividualAgree(true);
					else agree = new LegalAgree.RServiceIndividualAgree(id);
				}
				else if (agreeType == 811)//договор о платежах по банковским картам Мерчант
				{
					if (id == 0) agree = new LegalAgree.RPaymentMerchantAgree(true);
					else agree = new LegalAgree.RPaymentMerchantAgree(id);
				}
				else if (agreeType == 810)//договор о порядке взаимодействия в процессинговом и расчетном центрах (МПС2)
				{
					if (id == 0) agree = new LegalAgree.RChildPaymentSystemAgree(true);
					else agree = new LegalAgree.RChildPaymentSystemAgree(id);
				}
				else if (agreeType == 809)//договор о порядке взаимодействия в процессинговом и расчетном центрах (МПС1)
				{
					if (id == 0) agree = new LegalAgree.RParentPaymentSystemAgree(true);
					else agree = new LegalAgree.RParentPaymentSystemAgree(id);
				}
				else if (agreeType == 815)//Операционное обслуживание при осуществлении переводов без открытия банковских счетов
				{
					if (id == 0) agree = new LegalAgree.RMoneyTransferAgree(true);
					else agree = new LegalAgree.RMoneyTransferAgree(id);
				}
				else if (agreeType == 1005)// Кредит МБК Транш (БР)
				{
					if (id == 0) agree = new LegalAgree.RLegalCreditLineMBKAgree(true);
					else agree = new LegalAgree.RLegalCreditLineMBKAgree(id);
				}
				else if (agreeType == 1012)// Кредит МБК Транш (ВАЛ)
				{
					if (id == 0) agree = new RLegalCreditMBKTranshAgree(mainAgree, product);
					else agree = new RLegalCreditMBKTranshAgree(id);
				}
				else if (agreeType == 1013)// Кредит МБК Транш Руб
				{
					if (id == 0) agree = new LegalAgree.RLegalCreditLineMBKAgree(true);
					else agree = new LegalAgree.RLegalCreditLineMBKAgree(id);
				}
				else if (agreeType == 1014)// Кредит МБК Транш (ВАЛ)
				{
					if (id == 0) agree = new RLegalCreditMBKTranshAgree(mainAgree, product);
					else agree = new RLegalCreditMBKTranshAgree(id);
				}
				else if (agreeType == 1091)
				{
					if (id == 0) agree = new LegalAgree.RLegalAgreeBase(true);
					else agree = new LegalAgree.RLegalAgreeBase(id);
				}
				else if (agreeType == 817)//Выдача гарантий
				{
					if (id == 0) agree = new LegalAgree.RBankGuaranteeAgree(true);
					else agree = new LegalAgree.RBankGuaranteeAgree(id);
				}
				else if (agreeType == 827)//Договор страхования ЮЛ
				{
					if (id == 0) agree = new LegalAgree.RLegalInsuranceAgree(true);
					else agree = new LegalAgree.RLegalInsuranceAgree(id);
				}
				else if (agreeType == 825)//Ведение внешних счетов
				{
					if (id == 0) agree = new LegalAgree.RLegalAgreeBase(true);
					else agree = new LegalAgree.RLegalAgreeBase(id);
				}
				else
					throw new Exception("Не удалось получить договор для категории продукта:" + agreeCategoryID + " и для клиента типа:" + parentTypeID);
			}
			catch (RGeneralException ex)
			{
				throw ex;
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return agree;
		}
		#region Validation

		/// <summary>
		/// Проверяет корректность значения свойства.
		/// Возвращает коллекцию ошибок либо <c>NULL</c>.
		/// </summary>
		/// <param name="propName">Имя проверяемого свойства</param>
		/// <param name="propValue">Проверяемое значение</param>
		/// <returns>Коллекция ошибок</returns>
		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection errors = base.VirtCheckValue(propName, propValue);

			switch (propName)
			{
				case "CreateDepartment":
					if (CreateDepartment == null) errors.Add(new RError("TEXT", "Не задан департамент создания договора"));
					break;

				case "ServiceDepartment":
					if (ServiceDepartment == null) errors.Add(new RError("TEXT", "Не задан департамент обслуживания договора"));
					break;
				case "BankProduct":
					if (BankProduct == null) errors.Add(new RError("TEXT", "Не задан продукт"));
					break;
				case "Owner":
					if (Owner == null) errors.Add(new RError("TEXT", "Не задан клиент"));
					break;
				case "AccessGroup":
					// Products whose owner type is JuridicalAgreement do not require an access group.
					if ((AccessGroup == null || AccessGroup.ID == 0) && BankProduct.OwnerTypeID != (long)RObjectStandardTypes.JuridicalAgreement)
					{
						errors.Add(new RError("TEXT", "Не задана группа доступа"));
					}
					break;
			}
			return errors;
		}
		#endregion

	}
}
