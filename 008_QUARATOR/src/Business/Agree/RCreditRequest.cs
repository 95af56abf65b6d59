using System;
using System.Collections.Generic;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Client.ClientConsole;
using QUARATOR.BusinessFactory;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.Common;
using System.Linq.Expressions;
using QUARATOR.Common.ErrorHelper;

namespace QUARATOR.Business.Agree
{
	/// <summary>
	/// Класс. Заявка на предоставление кредита.
	/// </summary>
	[RLoadProcedure("CREDITREQ.GETCREREQ_CRS", AutoAddErrorParam = false)]
	[RSavedClassProperty("N78STAT", "STAT", "ApplicationStateID", SavedOraType = DbParameterType.Number)]
	[RContextParameter(RContextParameter.EMID, "p_nEMID")]
	[RSavedProcedure("CREDITREQ.SAVECREREQ")]
	[RSavedClassProperty("OBID", "OBID", "ID", LoadOraType = DbParameterType.Integer, LoadDirection = System.Data.ParameterDirection.Input, SavedOraType = DbParameterType.Integer, SavedDirection = System.Data.ParameterDirection.InputOutput)]
	[RSavedClassProperty("N78RQID", "RQID", "ExternalSystemNumber", SavedOraType = DbParameterType.VarChar2, SavedSize = 60, SavedDirection = System.Data.ParameterDirection.InputOutput)]
	[RContextParameter(RContextParameter.OPID, "p_nOPID")]
	[RContextParameter(RContextParameter.PHID, "p_nPHID")]
	[RContextParameter(RContextParameter.SEID, "p_nSEID")]
	public class RCreditRequest : RBusinessObject
	{
		
		#region Protected генерируемые поля

		// N78EMID
		protected Decimal? _EMID;
		// N78ACID
		protected Decimal? _ACID;

		#endregion

		#region N78FRID

		private Decimal _FRID;
		#endregion		

		#region SOID

		private Decimal? _soid;
		#endregion

		#region SUMM, CURC
        private RSum _CreditSum;
		#endregion

		#region OGTP
		private Decimal? _OGTP;		
		private RProductBase _RequestProduct;
		#endregion

		#region NGTP
		protected Decimal? _NGTP;
		private RProductBase _RealProduct;
		#endregion

		#region ACFL		
		private string _ACFL = string.Empty;
		#endregion
	
		#region DTTP		
		private string _DTTP = string.Empty;
        private decimal _OVDT;        
        #endregion

        #region ACDT
        private DateTime? _ACDT;
        #endregion

        #region ACCM
        private string _ACCM = string.Empty;        
        #endregion

        #region CPOM

        private Decimal? _CPOM;
        #endregion

        #region P002
        private string _P002 = string.Empty;        
        #endregion

        #region CLID
        
        #endregion

        #region OPID
        private Decimal? _OPID;
        #endregion

		#region CRDT

		private DateTime? _CRDT;
		#endregion

		#region TACR
		private string _TACR = string.Empty;
		#endregion

		#region OIID

		private Decimal? _OIID;
		#endregion

		#region CMPC

		private Decimal? _CMPC;
		#endregion

		#region JAID

		private Decimal? _JAID;

		#endregion

		#region OFDT
		private Int32? _OFDT;
		#endregion

		#region OWID
		private decimal _owid;
		private IDepartment _createDepartmentAgree;
		#endregion

		#region VAID

		private Decimal? _VAID;
		private IDepartment _SeeDepartmentAgree;
		#endregion

		#region TAGO
		public Decimal? _TAGO;
		#endregion

		#region ATAG
		public Decimal? _ATAG;
		#endregion

		#region OFID

		public Decimal? _OFID;
		#endregion

		#region Reload

		private RClientIdentDocType _ClientDocType;
		#endregion

		#region ROWI

		private IDepartment _CreateDepartmentRequest;
		#endregion

		#region ARFL, ARCM
		private string _ARFL = string.Empty;
		private string _ARCM = string.Empty;
		#endregion

		#region BOPI

		public Decimal? _BOPI;
		#endregion

		#region Конструкторы

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		public RCreditRequest()
		{
		}

		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		/// <param name="bNew">Если true, то объект должен быть сохранен в БД.</param>
		public RCreditRequest(bool bNew) : base(bNew)
		{
			// Type code 190 is set here, passed to the base in the id/name constructor and set
			// again in Initialize, so every construction path ends with the same type code.
			TypeID = 190L;
		}

		public RCreditRequest(Decimal p_nID, string pname) : base(p_nID, 190L, pname)
		{			
		}

		#endregion

		/// <summary>
		/// TypeID is assigned after base.Initialize so that whatever the base sets up, the request
		/// always carries type code 190.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			TypeID = 190L;
		}

        /// <summary>
        /// Не сохранять связи
        /// </summary>
        public bool DoNotSaveDopInfo { get; set; }

        #region EMID раздел

        /// <summary>
		/// Идентификатор сотрудника, создавшего заявку
		/// </summary>
		[RSavedProperty("N78EMID", "EMID")]
		protected Decimal? EMID
		{
			get
			{
				return _EMID;
			}
			set { _EMID = value; }
		}
		/// <summary>
		/// Сотрудник, создавший заявку
		/// </summary>
		public IUser CreateUser
		{
			get
			{
				if (_CreateUser == null)
				{
					// The user is looked up from EMID on first read and then cached. Changing EMID
					// through the protected property later does not refresh the cached user.
					_CreateUser = RBusinessObjectFactory.Current.GetObject(EMID, typeof(IUser)) as IUser;
				}
				return _CreateUser;
			}
			set
			{
				// The object and its id are set together. Null clears EMID, so the saved value is
				// empty rather than a stale id.
				_CreateUser = value;
				if (value != null)
				{
					EMID = value.ID;
				}
				else
				{
					EMID = null;
				}
				//установить признак изменения
				NotifyPropertyChanged("CreateUser");
			}
		}

		#endregion

		#region ACID раздел
		/// <summary>
		/// Идентификатор сотрудника, Принявшего заявку
		/// </summary>
		[RSavedProperty("N78ACID", "ACID")]
		protected Decimal? ACID
		{
			get { return _ACID; }
			set { _ACID = value; }
		}
		/// <summary>
		/// Сотрудник, принявший заявку
		/// </summary>
		public IUser AcceptUser
		{
			get
			{
				if (_AcceptUser == null)
				{
					// The user is looked up from ACID on first read and cached. Only the
					// AcceptUser setter keeps the cache and the id in step.
					_AcceptUser = RBusinessObjectFactory.Current.GetObject(ACID, typeof(IUser)) as IUser;
				}
				return _AcceptUser;
			}
			set
			{
				_AcceptUser = value;
				if (value != null)
				{
					ACID = value.ID;
				}
				else
				{
					ACID = null;
				}
				//установить признак изменения
				NotifyPropertyChanged("AcceptUser");
			}
		}

		private IUser _CreateUser ;
		private IUser _AcceptUser;

		#endregion

		#region FRID раздел

		/// <summary>Идентификатор причины отказа из коллекции. Свойство класса
		///          с возвратом сущности причины.</summary>
		[RSavedProperty("N78FRID", "FRID")]
		public Decimal FRID
		{
			get
			{
				//если объект не загружен, то загрузить
				CheckLoad();
				// FRID is a non-nullable decimal, so a request with no refusal reason reads as 0
				// after load.
				return _FRID;
			}
			set
			{
				_FRID = value;
				//установить признак изменения
				NotifyPropertyChanged("FRID");
			}
		}
		#endregion

		#region SOID раздел

		/// <summary>
		/// Идентификатор источника 
		/// </summary>
		[RSavedProperty("N78SOID","SOID")]
		public Decimal? SOID
		{
			get
			{
				return _soid;
			}
			set
			{
				_soid = value;
			}
		}
		/// <summary>
		/// Источник 
		/// </summary>
		public RStandardCollectionItem SourceTypeItem
		{
			get
			{
				CheckLoad();
				if (SOID != null)
				{
					// The SOID decimal is converted to Int32 for the lookup. Fractions are
					// rounded, and a value outside the Int32 range makes Convert.ToInt32 throw
					// OverflowException.
					return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.SourceIdTypes).FindByID(Convert.ToInt32(SOID.Value));
				}
				return null;
			}
			set
			{
				if (value != null)
				{
					SOID = value.ID;
				}
				else
				{
					SOID = null;
				}
				//установить признак изменения
				NotifyPropertyChanged("SourceTypeItem");
			}
		}

		#endregion

		#region SUMM, CURC раздел

		/// <summary>
		/// Сумма
		/// </summary>
		[RSavedProperty("N78SUMM", "SUMM", "AmountInMinimalUnit")]
		[RSavedProperty("N78CURC", "CURC", "Currency.ID")]
		public RSum CreditSum
		{
			get
			{
				CheckLoad();
				//вручную подгружаем для изменения в пддержке КЛКС
				if (_CreditSum == null)
				{
					// The sum is fetched through StdGet only while the field is null. Once a sum
					// is set or loaded, it is never fetched again.
					_CreditSum = (RSum)StdGet(_CreditSum, "CreditSum");					
				}
				return _CreditSum;
			}
			set
			{
				_CreditSum = value;
				//установить признак изменения
				NotifyPropertyChanged("CreditLineSum");
			}
		}

		#endregion

		#region OGTP раздел

		/// <summary>
		/// Идентификатор запрошенного банковского продукта
		/// </summary>
		[RSavedProperty("N78OGTP", "OGTP")]
		protected Decimal? OGTP
		{
			get
			{
				return _OGTP;
			}
			set
			{
				_OGTP = value;
			}
		}
		/// <summary>
		/// Запрошенный банковский продукт. 
		/// </summary>
		public RProductBase RequestProduct
		{
			get
			{
				if (_RequestProduct == null)
				{
					// This getter does not call CheckLoad, so it resolves whatever OGTP holds at
					// that moment. Before a load, that may be nothing.
					_RequestProduct = RBusinessObjectFactory.Current.GetObject(OGTP, typeof(RProductBase)) as RProductBase;

				}
				return _RequestProduct;
			}
			set
			{
				_RequestProduct = value;
				// A null product stores 0, not null. The saved OGTP is therefore 0 when no product
				// is requested.
				if (_RequestProduct == null)
					OGTP = 0;
				else
					OGTP = _RequestProduct.ID;
				//установить признак изменения
				NotifyPropertyChanged<RProductBase>(() => RequestProduct);
			}
		}

		#endregion

		#region NGTP раздел

		/// <summary>
		/// Идентификатор фактически оформленного банковского продукта
		/// </summary>
		[RSavedProperty("N78NGTP", "NGTP")]
		protected decimal? NGTP
		{
			get
			{
				return _NGTP;
			}
			set
			{
				_NGTP = value;
			}
		}
		/// <summary>
		/// Фактически оформленный банковский продукт
		/// </summary>
		public RProductBase RealProduct
		{
			get
			{
				CheckLoad();
				if (_RealProduct == null)
				{
					_RealProduct = RBusinessObjectFactory.Current.GetObject(NGTP, typeof(RProductBase)) as RProductBase;

				}
				return _RealProduct;
			}
			set
			{
				_RealProduct = value;
				// As with the requested product, clearing the issued product stores 0 in NGTP
				// instead of null.
				if (_RealProduct == null)
					NGTP = 0;
				else
					NGTP = _RealProduct.ID;
				//установить признак изменения
				NotifyPropertyChanged("RealProduct");
			}
		}

		#endregion

		#region ACFL раздел

		/// <summary>
		/// Принятое решение по кредиту(1/0)
		/// </summary>
		[RSavedProperty("N78ACFL", "ACFL")]
		internal string ACFL
		{
			get { return _ACFL; }
			set { _ACFL = value; }
		}
		/// <summary>
		/// Принятое решение по заявке
		/// </summary>
		public IStandardCollectionItem RequestApproval
		{
			get
			{
				CheckLoad();
				// An empty ACFL means no decision yet. Otherwise the decision is found by its
				// string id, not a numeric id.
				if (ACFL != string.Empty)
				{
					return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.Decisions2SetOnRequest).FindByID(ACFL);
				}
				else return null;
			}
			set
			{
				if (value != null)
				{
					// The decision is stored by StringID, so items without a string id cannot be
					// kept here.
					ACFL = value.StringID;
				}
				else
				{
					ACFL = string.Empty;
				}
				//установить признак изменения
				NotifyPropertyChanged("RequestApproval");
			}
		}

		#endregion

		#region DTTP, OVDT раздел
		
		/// <summary>
		/// Единица измерения периода кредита - день/месяц/год
		/// </summary>
		[RSavedProperty("N78DTTP", "DTTP")]
		internal string DTTP
		{
			get
			{
				return _DTTP;
			}
			set
			{
				_DTTP = value;
			}
		}
		/// <summary>
		/// Тип единицы измерения 
		/// </summary>
		public RPeriodCode PeriodTypeItem
		{
			get
			{
				// The unit is stored as a symbol string in DTTP. RUnitToDays converts it both
				// ways, so PeriodTypeItem has no backing field of its own.
				return RUnitToDays.Symbol2Number(DTTP);
			}
			set
			{
				DTTP = RUnitToDays.Number2Symbol(value);
				//установить признак изменения
				NotifyPropertyChanged("PeriodTypeItem");
			}
		}
		/// <summary>
		/// Количество периодов
		/// </summary>
		[RSavedProperty("N78OVDT", "OVDT")]
		public Decimal PeriodCount
		{
			get
			{
				CheckLoad();
				return _OVDT;
			}
			set
			{
				_OVDT = value;
				//установить признак изменения
				NotifyPropertyChanged("PeriodCount");
			}
		}

		#endregion

		#region ACDT раздел

		/// <summary>
		/// Дата последнего принятого решения
		/// </summary>
		[RSavedProperty("N78ACDT", "ACDT")]
		public DateTime? ApprovalDate
		{
			get
			{
				CheckLoad();
				return _ACDT;
			}
			set
			{
				_ACDT = value;
				//установить признак изменения
				NotifyPropertyChanged("ApprovalDate");
			}
		}

		#endregion

		#region ACCM раздел

		/// <summary>
		/// Комментарии к последнему принятому решению
		/// </summary>
		[RSavedProperty("N78ACCM", "ACCM")]
		public string ApprovalComment
		{
			get
			{
				CheckLoad();
				return _ACCM;
			}
			set
			{
				_ACCM = value;
				//установить признак изменения
				NotifyPropertyChanged("ApprovalComment");
			}
		}

		#endregion

		#region CPOM

		/// <summary>
		/// Способ выдачи кредита
		/// </summary>
		[RSavedProperty("N78CPOM", "CPOM")]
		public Decimal? CPOM
		{
			get
			{
				return _CPOM;
			}
			set
			{
				_CPOM = value;
			}
		}
		/// <summary>
		/// Способ выдачи кредита
		/// </summary>
		public RStandardCollectionItem PayOutMethod
		{
			get
			{
				CheckLoad();
				if (CPOM != null)
				{
					// This works like SourceTypeItem: CPOM is rounded to Int32 for the lookup, and
					// a null CPOM yields null.
					return RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PayOutMethod).FindByID(Convert.ToInt32(CPOM.Value));
				}
				return null;
			}
			set
			{
				if (value != null)
				{
					CPOM = value.ID;
				}
				else
				{
					CPOM = null;
				}
				//установить признак изменения
				NotifyPropertyChanged("PayOutMethod");
			}
		}

		#endregion

		#region P002 раздел


		/// <summary>
		/// Данные по выдаче кредита
		/// </summary>
		[RSavedProperty("N78P002", "P002")]
		public string PayOutData
		{
			get
			{
				//если объект не загружен, то загрузить
				CheckLoad();
				return _P002;
			}
			set
			{
				_P002 = value;
				//установить признак изменения
				NotifyPropertyChanged("PayOutData");
			}
		}

		#endregion

		#region CLID раздел		
		/// <summary>
		/// Идентификатор клиента-заемщика
		/// </summary>
		[RSavedProperty("N78CLID", "CLID")]
		protected Decimal? CLID { get; set; }
		/// <summary>
		/// Клиент-заемщик
		/// </summary>
		public RBaseClient Client
		{
			set
			{
				_Client = value;
				if (value != null)
				{
					CLID = value.ID;
				}
				else
				{
					CLID = null;
				}
				//установить признак изменения
				NotifyPropertyChanged("Client");
			}
		}

		private RBaseClient _Client;
		#endregion

		#region OPID раздел

		/// <summary>
		/// Идентификатор кредитной политики
		/// </summary>
		[RSavedProperty("N78OPID", "OPID")]
		public Decimal? OPID
		{
			get
			{
				//если объект не загружен, то загрузить
				CheckLoad();
				return _OPID;
			}
			set
			{
				_OPID = value;
				//установить признак изменения
				NotifyPropertyChanged("OPID");
			}
		}

		#endregion

		#region CRDT раздел

		/// <summary>Дата создания объекта.</summary>
		[RSavedProperty("N78CRDT", "CRDT", SavedOraType = DbParameterType.Date,
		 SavedDirection = System.Data.ParameterDirection.InputOutput)]
		public DateTime? CreateDate
		{
			get
			{
				CheckLoad();
				return _CRDT;
			}
			set
			{
				_CRDT = value;
				NotifyPropertyChanged<DateTime?>(() => CreateDate);
			}			
		}

		#endregion

		#region TACR раздел

		/// <summary>
		/// Цель получения кредита
		/// </summary>
		[RSavedProperty("N78TACR", "TACR")]
		public string Purpose
		{
			get
			{
				//если объект не загружен, то загрузить
				CheckLoad();
				return _TACR;
			}
			set
			{
				_TACR = value;
				//установить признак изменения
				NotifyPropertyChanged("Purpose");
			}
		}

		#endregion

		#region OIID раздел

		/// <summary>
		/// Идентификатор типа величины стоимости кредита
		/// </summary>
		[RSavedProperty("N78OIID", "OIID")]
		private Decimal? OIID
		{
			get
			{
				return _OIID;
			}
			set
			{
				_OIID = value;
			}
		}

		#endregion		
	
		#region CMPC раздел

		/// <summary>
		/// Коммент. Кем сформирован запрос
		/// </summary>
		[RSavedProperty("N78CMPC", "CMPC")]
		public Decimal? CMPC
		{
			get
			{
				return _CMPC;
			}
			set
			{
				_CMPC = value;
			}
		}

		#endregion

		#region JAID раздел
		
		/// <summary>
		/// Идентификатор окончательного решения
		/// </summary>
		[RSavedProperty("N78JAID", "JAID")]
		public Decimal? JAID
		{
			get
			{
				return _JAID;
			}
			set
			{
				_JAID = value;
			}
		}

		#endregion

        #region OFDT раздел
		/// <summary>
		/// Признак наличия файла(ов) с комментариями
		/// </summary>
		[RSavedProperty("N78OFDT", "OFDT")]
		internal Int32? OFDT
		{
			get
			{
				//если объект не загружен, то загрузить
				CheckLoad();
				return _OFDT;
			}
			set
			{
				_OFDT = value;
				//установить признак изменения
				NotifyPropertyChanged("OFDT");
			}
		}

		#endregion

		#region OWID раздел

		/// <summary>
		/// Создавшее подразделение
		/// </summary>
		[RSavedProperty("N78OWID", "OWID")]
		public Decimal OWID
		{
			get { return _owid; }
			set 
			{
				// Setting OWID directly does not reset the cached CreateDepartmentAgree object. A
				// getter call after this may still return the earlier department.
				_owid = value;
				//установить признак изменения
				NotifyPropertyChanged("CreateDepartmentAgree");
			}
		}
		/// <summary>
		/// Создавшее подразделение
		/// </summary>
		public IDepartment CreateDepartmentAgree
		{
			get
			{
				//проверить загруженность
				CheckLoad();
				if (_createDepartmentAgree == null)
				{
					// 0 means no department. RDepartment.Empty is returned instead of null, so
					// callers can use the result without a null check. The result is cached after
					// the first read.
					if (_owid != 0)
					{
						_createDepartmentAgree = RDepartment.GetDepartment(_owid);
					}
					else
					{
						_createDepartmentAgree = RDepartment.Empty;
					}
				}
				return _createDepartmentAgree;
			}
			set
			{
				_createDepartmentAgree = value;
				if (_createDepartmentAgree != null)
				{
					_owid = _createDepartmentAgree.ID;
				}
				else
				{
					// Clearing the department stores 0, the same value the getter treats as no
					// department.
					_owid = 0;
				}
				//установить признак изменения
				NotifyPropertyChanged("CreateDepartmentAgree");
			}
		}

		#endregion

		#region VAID раздел

		/// <summary>
		/// Видимость договора
		/// </summary>
		[RSavedProperty("N78VAID", "VAID")]
		private Decimal? VAID
		{
			get { return _VAID; }
			set { _VAID = value; }
		}
		/// <summary>
		/// Видимость договора
		/// </summary>
		public IDepartment SeeDepartmentAgree
		{
			get
			{
				CheckLoad();
				if (_SeeDepartmentAgree == null)
				{
					// Unlike CreateDepartmentAgree, a missing VAID resolves through the factory
					// and may give null rather than an empty department.
					_SeeDepartmentAgree = RBusinessObjectFactory.Current.GetObject(VAID, typeof(IDepartment)) as IDepartment;
				}

				return _SeeDepartmentAgree;
			}
			set
			{
				_SeeDepartmentAgree = value;
				if (value != null)
				{
					VAID = value.ID;
				}
				else
				{
					VAID = null;

				}
				NotifyPropertyChanged("SeeDepartmentAgree");
			}
		}

		#endregion

		#region TAGO раздел

		/// <summary>
		/// Категория качества обслуживания долга по кредиту
		/// </summary>
		[RSavedProperty("N78TAGO", "TAGO")]
		public Decimal? TAGO
		{
			get
			{
				return _TAGO;
			}
			set
			{
				_TAGO = value;
			}
		}
	
		#endregion

        #region ATAG раздел

		/// <summary>
		/// Категория качества ссуды для ссудной задолженности
		/// </summary>
		[RSavedProperty("N78ATAG", "ATAG")]
		public Decimal? ATAG
		{
			get
			{
				return _ATAG;
			}
			set
			{
				_ATAG = value;
			}
		}
		#endregion

		#region OFID

		/// <summary>
		/// Идентификатор формы составления типового документа (0-в установленном формате, 1-произвольная)
		/// </summary>
		[RSavedProperty("N78OFID", "OFID")]
		public Decimal? OFID
		{
			get
			{
				return _OFID;
			}
			set
			{
				_OFID = value;
			}
		}

		#endregion

		#region DCTP

		/// <summary>
		/// Идентификатор в справочнике "Вид документа"
		/// </summary>
		[RSavedProperty("N78DCTP", "DCTP", "ID")]
		public RClientIdentDocType ClientDocType
		{
			get
			{
				CheckLoad();
				//вручную подгружаем для изменения в пддержке КЛКС
				if (_ClientDocType == null)
				{
					_ClientDocType = (RClientIdentDocType) StdGet(_ClientDocType, "ClientDocType");					
				}
				// For a new request, every read forces the document type to be new with ID 1. This
				// overwrites any ID assigned earlier until the object is no longer new.
				if (New)
				{
					_ClientDocType.New = true;
					_ClientDocType.ID = 1;
				}
				return _ClientDocType;
			}
			set
			{
				_ClientDocType = value;
				//установить признак изменения
				NotifyPropertyChanged("ClientDocType");
			}
		}
		#endregion
		
		#region ROWI

		/// <summary>
		/// Создавшее подразделение по заявке(ST_ROWI)
		/// </summary>
		[RSavedProperty("N78ROWI", "ROWI", "ID")]
		public IDepartment CreateDepartmentRequest
		{
			get
			{
				CheckLoad();
				if (_CreateDepartmentRequest == null)
				{
					_CreateDepartmentRequest = (IDepartment)StdGet(_CreateDepartmentRequest, "CreateDepartmentRequest");				
				}
				return _CreateDepartmentRequest;
			}
			set
			{
				// Null is rejected with ArgumentException, so the creating department of the
				// request can be replaced but never cleared.
				if (value != null)
				{
					_CreateDepartmentRequest = value;
					//установить признак изменения
					NotifyPropertyChanged("CreateDepartmentRequest");					
				}
				else throw new System.ArgumentException();
			}
		}

		#endregion

        #region ARFL раздел
        /// <summary>
        /// Принятое решение об отказе в рассмотрении заявки
        /// </summary>
        [RSavedProperty("N78ARFL", "ARFL")]
        internal string ARFL
        {
            get { return _ARFL; }
            set { _ARFL = value; }
        }
        /// <summary>
        /// Принятое решение об отказе в рассмотрении заявки
        /// </summary>
        public IStandardCollectionItem AutoRequestApproval
        {
            get
            {
                CheckLoad();
                if (ARFL != string.Empty)
                {
                    return RUserCollectionPull.GetUserCollection(RUserCollectionTypes.Decisions2SetOnRequest).FindByID(ARFL);
                }
                else return null;
            }
            set
            {
                if (value != null)
                {
                    ARFL = value.StringID;
                }
                else
                {
                    ARFL = string.Empty;
                }
                //установить признак изменения
                NotifyPropertyChanged("AutoRequestApproval");
            }
        }
        #endregion

        #region ARCM раздел

        /// <summary>
        /// Коментарий к принятому решению об отказе в рассмотрении заявки 
        /// </summary>
        [RSavedProperty("N78ARCM", "ARCM")]
        public string AutoApprovalComment
        {
            get
            {
                CheckLoad();
                return _ARCM;
            }
            set
            {
                _ARCM = value;
                //установить признак изменения
                NotifyPropertyChanged("AutoApprovalComment");
            }
        }

        #endregion        

		#region BOPI

		/// <summary>
		/// Идентификатор операции, при которой заявка получена филиалом
		/// </summary>
		[RSavedProperty("N78BOPI", "BOPI")]
		private Decimal? BOPI
		{
			get
			{
				return _BOPI;
			}
			set
			{
				_BOPI = value;
			}
		}

		#endregion
		
		#region AGID
		/// <summary>
		/// AGID is InputOutput so the save procedure can return the agreement id it assigned.
		/// </summary>
		[RSavedProperty("N78AGID", "AGID", SavedOraType = DbParameterType.Integer, SavedDirection = System.Data.ParameterDirection.InputOutput)]
		internal Decimal? AgreeID
		{
			get
			{
				return _AGID;
			}
			set
			{
				_AGID = value;
			}
		}
		#endregion

		private Decimal? _AGID;
		private String ExternalSystemNumber { get; set; }

        /// <summary>
        /// Переопределен для возможности сохранять без доп данных на форме (св-во DoNotSaveDopInfo)
        /// </summary>
        protected override void VirtSave(IRSaveProvider provider)
        {
            // With DoNotSaveDopInfo, only the record itself and its links, restrictions and
            // AddInfo are saved. Everything else the base save would do is skipped.
            if (DoNotSaveDopInfo)
            {
                // The record is written only when it is new, changed, or flagged for XML save.
                // Otherwise the call to the procedure is skipped.
                if (this.New || this.Changed || (this.NeedToSave && SavedPropColl.IsXmlSave))
                    try
                    {
                        SavedPropColl.Save(this, provider);
                    }
                    catch (RGeneralException e)
                    {
                        // An error collection with only warnings is moved to the provider and
                        // saving continues. Any real error is rethrown unchanged.
                        if (e.ErrorCollection.ContainsOnlyWarnings)
                        {
                            provider.ErrorCollection.AddRange(e.ErrorCollection);
                        }
                        else throw;
                    }
                // Links, restrictions and extra info are saved only for a non-XML save. They run
                // after the main record, whose OBID comes back as InputOutput.
                if (!SavedPropColl.IsXmlSave)
                {
                    SaveLinks(provider);
                    SaveRestrictions(provider);
                    if (AddInfo != null)
                        AddInfo.Save(provider);
                }
            }
            else
                base.VirtSave(provider);
        }
	}
}
