/*
 * Presents an analytical account as a flat, bindable object. Its identifiers and display names for
 * the account group, currency, consolidated account, owner and default bank are copied either from
 * an RAccount domain object or from one database record. Persisted properties carry column codes
 * through RSavedProperty, most setters skip notification when the value is unchanged, and derived
 * display names are re-raised when their parts change. Validation flags a missing group name and
 * an empty currency code. RSimpleAccCollection loads a department's accounts by running a read
 * service with the department id and type, and it turns each row into one account.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.BankTopology.DALDAVEL.Presentation
{
	#region RSimpleAccount

	/// <summary>
	/// ID and Name map to the same column codes that VirtLoad reads for them.
	/// </summary>
	[RSavedClassProperty("N67ACNC", "ID")]
	[RSavedClassProperty("N67ACCN", "Name")]
	public class RSimpleAccount : RObject
	{
		/// <summary>
		/// Id fields start at 0. The RAccount constructor writes -1 when a related object is
		/// missing, while VirtLoad gives 0 for null or unparsable columns.
		/// </summary>
		private decimal _acgn = 0;
		private decimal _acgnMbst = 0;
		private decimal _currencyId = 0;
		private decimal _consolidateId = 0;
		private decimal _mbstId = 0;
		private decimal _sbcdId = 0;

		#region Fields

		private string _comment = string.Empty;
		private string _acgnName = string.Empty;
		private string _acgnComment = string.Empty;
		private string _currencyName = string.Empty;
		private string _consolidateNumber = string.Empty;
		private string _consolidateAcgn = string.Empty;
		private string _mbstName = string.Empty;
		private string _sbcdName = string.Empty;
		private DateTime? _beginDate = null;
		private string _metricValue = string.Empty;

		#endregion // Fields

		#region Constructor

		public RSimpleAccount()
			: base()
		{ }

		public RSimpleAccount(RAccount acc)
			: this()
		{
			// A null account leaves the object at its defaults: ids 0, strings empty and BeginDate
			// null.
			if (acc == null)
				return;
			SetID(acc.ID);														// Id счёта
			Name = acc.Name;													// Номер счёта
			SetTypeID(RObjectStandardTypes.AnalyticalAccount);								// Тип обьекта
			Comment = acc.Comment;												// Нименование(комментарий) счёта
			_setACGN(acc.AccountType);											// Групповое имя
			_setCurrency(acc.Currency);											// Валюта
			_setConsolidateAccount(acc.ConsolidatedAccount);					// Консолидируемый счёт
			_setMbst(acc.OwnerId);												// Владелец счёта
			_setSBCD(acc.SettlementBank);										// Банк по умолчанию
			BeginDate = acc.StartDate;											// Дата начала действия счёта
			MetricValue = acc.MetricValue;										// МЕТРИКА

			// Marks the object as loaded and not new. SetDinProp runs last, after every saved
			// property has been assigned, matching the end of VirtLoad.
			_IsLoad = true;
			New = false;
			SavedPropColl.SetDinProp(this);
		}

		protected override void Initialize()
		{
			// The object type is fixed to AnalyticalAccount here as well as in both fill paths.
			SetTypeID(RObjectStandardTypes.AnalyticalAccount);
			base.Initialize();
		}

		#endregion // Constructor

		#region Functions

		#region Inner properties

		/// <summary> Нименование(комментарий) счёта </summary>
		[RSavedProperty("N67COAC")]
		public string Comment
		{
			get { return _comment; }
			set
			{
				// Unlike the other string setters, this one also notifies when the current comment
				// is empty, even if the new value is empty too.
				if (string.IsNullOrEmpty(_comment) || !(_comment.Equals(value)))
				{
					_comment = value;
					NotifyPropertyChanged(() => Comment);
				}
			}
		}

		/// <summary> Id группового имени счёта </summary>
		[RSavedProperty("N67ACGN")]
		public decimal ACGN
		{
			get { return _acgn; }
			set
			{
				if (_acgn != value)
				{
					_acgn = value;
					NotifyPropertyChanged(() => ACGN);
				}
			}
		}

		/// <summary> Id типа счёта владелеца счёта</summary>
		[RSavedProperty("N66MBST")]
		public decimal AcgnMbst
		{
			get { return _acgnMbst; }
			set
			{
				if (_acgnMbst != value)
				{
					_acgnMbst = value;
					NotifyPropertyChanged(() => AcgnMbst);
				}
			}
		}

		/// <summary> Имя группы бухгалтерских счетов </summary>
		[RSavedProperty("N66ACNM")]
		public string AcgnName
		{
			get { return _acgnName; }
			set
			{
				if (!(_acgnName.Equals(value)))
				{
					_acgnName = value;
					NotifyPropertyChanged(() => AcgnName);
					// AcgnDisplayName is built from AcgnName and AcgnComment, so both setters
					// re-raise it.
					NotifyPropertyChanged(() => AcgnDisplayName);
				}
			}
		}

		/// <summary> Комментарий группы бухгалтерских счетов </summary>
		[RSavedProperty("N66DSAG", "")]
		public string AcgnComment
		{
			get { return _acgnComment; }
			set
			{
				if (!(_acgnComment.Equals(value)))
				{
					_acgnComment = value;
					NotifyPropertyChanged(() => AcgnComment);
					NotifyPropertyChanged(() => AcgnDisplayName);
				}
			}
		}

		/// <summary> Результирующее наименование группы </summary>
		[RValidateProperty]
		public string AcgnDisplayName
		{
			get
			{
				string retVal = String.Empty;

				// An empty group name yields the placeholder that VirtCheckValue compares against,
				// so the two literals must stay identical. For example, name 20202 with comment
				// Cash gives "20202 - Cash", and the same name with an empty comment gives "20202
				// - ".
				if (String.IsNullOrEmpty(this.AcgnName))
					retVal = "<Не задано>";
				else
					retVal = String.Format("{0} - {1}", this.AcgnName, this.AcgnComment);

				return retVal;
			}
		}

		private void _setACGN(IBaseAccountType accType)
		{
			// Copies id, comment, member type and name from the account type. A missing type gives
			// ids of -1 and empty strings, which makes AcgnDisplayName fall back to the
			// placeholder and fail validation.
			if (accType != null)
			{
				ACGN = accType.ID;
				AcgnComment = accType.Comment;
				AcgnMbst = accType.MemberType;
				AcgnName = accType.Name;
			}
			else
			{
				ACGN = -1;
				AcgnComment = string.Empty;
				AcgnMbst = -1;
				AcgnName = String.Empty;
			}
		}

		/// <summary> Id валюты </summary>
		[RSavedProperty("N67ACRC")]
		public decimal CurrencyId
		{
			get { return _currencyId; }
			set
			{
				if (_currencyId != value)
				{
					_currencyId = value;
					NotifyPropertyChanged(() => CurrencyId);
				}
			}
		}

		/// <summary> Символьный код валюты</summary>
		[RSavedProperty("B74CURN")]
		[RValidateProperty]
		public string CurrencyName
		{
			get { return _currencyName; }
			set
			{
				if (!_currencyName.Equals(value))
				{
					_currencyName = value;
					NotifyPropertyChanged(() => CurrencyName);
				}
			}
		}

		private void _setCurrency(ICurrency curr)
		{
			// A missing currency gets id -1 and a visible placeholder name rather than an empty
			// string.
			if (curr != null)
			{
				CurrencyId = curr.ID;
				CurrencyName = curr.ShortName;
			}
			else
			{
				CurrencyId = -1;
				CurrencyName = "< Не задана >";
			}
		}

		///<summary> Id консолидируемого счета</summary>
		[RSavedProperty("N67SANM")]
		public decimal ConsolidateID
		{
			get { return _consolidateId; }
			set
			{
				if (_consolidateId != value)
				{
					_consolidateId = value;
					NotifyPropertyChanged(() => ConsolidateID);
				}
			}
		}

		///<summary> Номер консолидируемого счета </summary>
		[RSavedProperty("svACCN")]
		public string ConsolidateNumber
		{
			get { return _consolidateNumber; }
			set
			{
				if (!_consolidateNumber.Equals(value))
				{
					_consolidateNumber = value;
					NotifyPropertyChanged(() => ConsolidateNumber);
					// ConsolidateName is derived from the number and the group name, so it is
					// re-raised here and in the ConsolidateAcgn setter.
					NotifyPropertyChanged(() => ConsolidateName);
				}
			}
		}

		///<summary> Групповое имя консолидируемого счета </summary>
		[RSavedProperty("t53sads")]
		public string ConsolidateAcgn
		{
			get { return _consolidateAcgn; }
			set
			{
				if (!_consolidateAcgn.Equals(value))
				{
					_consolidateAcgn = value;
					NotifyPropertyChanged(() => ConsolidateAcgn);
					NotifyPropertyChanged(() => ConsolidateName);
				}
			}
		}

		///<summary> Полное название консолидируемого счета </summary>
		public string ConsolidateName
		{
			get
			{
				string retVal = string.Empty;
				// Only the number decides the result: with no number the placeholder is returned
				// even if a group name is set. For example, number 30102 with group Correspondents
				// gives "30102 - Correspondents".
				if (string.IsNullOrEmpty(ConsolidateNumber))
					retVal = "<Не задан>";
				else
					retVal = string.Format("{0} - {1}", ConsolidateNumber, ConsolidateAcgn);

				return retVal;
			}
		}

		private void _setConsolidateAccount(IConsolidatedAccount acc)
		{
			if (acc != null)
			{
				ConsolidateID = acc.ID;
				ConsolidateNumber = acc.Name;
				// AccountType is read without a null check, so a consolidated account passed here
				// must carry its type.
				ConsolidateAcgn = acc.AccountType.Name;
			}
			else
			{
				ConsolidateID = -1;
				ConsolidateNumber = string.Empty;
				ConsolidateAcgn = string.Empty;
			}
		}

		/// <summary> Id организации выступающей владельцем счёта </summary>
		[RSavedProperty("N67MBST")]
		public decimal MbstId
		{
			get { return _mbstId; }
			set
			{
				if (_mbstId != value)
				{
					_mbstId = value;
					NotifyPropertyChanged(() => MbstId);
				}
			}
		}

		/// <summary> Имя организации выступающего владельцем счёта </summary>
		[RSavedProperty("T80CLDS")]
		public string MbstName
		{
			get { return _mbstName; }
			set
			{
				if (!_mbstName.Equals(value))
				{
					_mbstName = value;
					NotifyPropertyChanged(() => MbstName);
				}
			}
		}

		private void _setMbst(decimal? ownerId)
		{
			// Resolves the owner name from the standard MBST collection by comparing each item's
			// ID, cast to decimal, with ownerId. An id with no match keeps the id but leaves the
			// name empty, and no owner at all gives -1.
			if (ownerId.HasValue)
			{
				MbstId = (decimal)ownerId;
				var iscMbsT = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.MBST);
				var findItem = iscMbsT.FirstOrDefault(itm => (decimal)itm.ID == ownerId.Value);
				MbstName = findItem == null ? string.Empty : findItem.Name;
			}
			else
			{
				MbstId = -1;
				MbstName = string.Empty;
			}
		}

		/// <summary> Id банка по умолчанию </summary>
		[RSavedProperty("N67SBCD")]
		public decimal SbcdId
		{
			get { return _sbcdId; }
			set
			{
				if (_sbcdId != value)
				{
					_sbcdId = value;
					NotifyPropertyChanged(() => SbcdId);
				}
			}
		}

		/// <summary> Имя банка по умолчанию </summary>
		[RSavedProperty("T70BNNM")]
		public string SbcdName
		{
			get { return _sbcdName; }
			set
			{
				if (!_sbcdName.Equals(value))
				{
					_sbcdName = value;
					NotifyPropertyChanged(() => SbcdName);
				}
			}
		}

		private void _setSBCD(IBank sbcd)
		{
			// Same scheme as currency: a missing bank gets id -1 and a placeholder name.
			if (sbcd != null)
			{
				SbcdId = sbcd.ID;
				SbcdName = sbcd.Name;
			}
			else
			{
				SbcdId = -1;
				SbcdName = "< Не задан >";
			}
		}

		/// <summary> Дата начала действия счета </summary>
		[RSavedProperty("N67STCD")]
		public DateTime? BeginDate
		{
			get { return _beginDate; }
			set
			{
				if (_beginDate != value)
				{
					_beginDate = value;
					NotifyPropertyChanged(() => BeginDate);
				}
			}
		}

		/// <summary> Метрика </summary>
		[RSavedProperty("N67AHCD")]
		public string MetricValue
		{
			get { return _metricValue; }
			set
			{
				if (!_metricValue.Equals(value))
				{
					_metricValue = value;
					NotifyPropertyChanged(() => MetricValue);
				}
			}
		}
		#endregion // Inner properties

		#region Overiden

		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			// Adds account-specific errors to whatever the base check returns, chosen by property
			// name. Only AcgnDisplayName and CurrencyName are checked here, and each check works
			// on propValue's ToString text.
			var retVal = base.VirtCheckValue(propName, propValue);
			string val;
			IError err = null;
			switch (propName)
			{
				case "AcgnDisplayName":
					val = propValue.ToString();
					// Matches the exact placeholder produced by AcgnDisplayName when AcgnName is
					// empty.
					if (val.Equals("<Не задано>"))
					{
						err = new RError("TEXT", "Необходимо задать групповое имя счёта.");
						retVal.Add(err);
					}
					break;
				case "CurrencyName":
					val = propValue.ToString();
					if (string.IsNullOrEmpty(val))
					{
						err = new RError("TEXT", "Необходимо задать валюту счёта.");
						retVal.Add(err);
					}
					break;
				default:
					break;
			}
			return retVal;
		}

		/// <summary>
		/// This overload does nothing; the shown fill paths are the data record overload below and
		/// the RAccount constructor.
		/// </summary>
		protected override void VirtLoad(IRSaveProvider pConnection)
		{
		}

		protected override void VirtLoad(System.Data.IDataRecord rec)
		{
			// Column codes match the saved-property attributes. Ids go through _getDecimal, so
			// null or non-numeric values become 0. String columns use ToString, which turns DBNull
			// into an empty string.
			SetID(_getDecimal(rec["N67ACNC"]));											// ID счёта
			SetTypeID(RObjectStandardTypes.AnalyticalAccount);										// Тип обьекта
			Name = rec["N67ACCN"].ToString();											// Номер счёта
			Comment = rec["N67COAC"].ToString();										// Нименование(комментарий) счёта
			ACGN = _getDecimal(rec["N67ACGN"]);											// ID группового имени счета
			AcgnMbst = _getDecimal(rec["N66MBST"]);										// Идентификатор группы бухгалтерских счетов
			AcgnName = rec["N66ACNM"].ToString();										// Имя группы бухгалтерских счетов
			AcgnComment = rec["N66DSAG"].ToString();									// Комментарий группы бухгалтерских счетов
			CurrencyId = _getDecimal(rec["N67ACRC"]);									// ID валюты счёта
			CurrencyName = rec["B74CURN"].ToString();									// Символьный код валюты
			ConsolidateID = _getDecimal(rec["N67SANM"]);								// Id консолидируемого счета
			ConsolidateNumber = rec["svACCN"].ToString();								// Номер консолидируемого счета
			ConsolidateAcgn = rec["t53sads"].ToString();								// Групповое имя консолидируемого счета
			MbstId = _getDecimal((rec["N67MBST"]));										// Id организации выступающей владельцем счёта
			MbstName = rec["T80CLDS"].ToString();										// Имя организации выступающей владельцем счёта
			SbcdId = _getDecimal((rec["N67SBCD"]));										// Id банка по умолчанию
			SbcdName = rec["T70BNNM"].ToString();										// Имя банка по умолчанию
			MetricValue = rec["N67AHCD"].ToString();									// Метрика
			// Only the date column is checked for DBNull explicitly, because Convert.ToDateTime
			// cannot convert DBNull. A missing date therefore stays null instead of becoming a
			// default date.
			var dbtmBgData = rec["N67STCD"];
			BeginDate = dbtmBgData is DBNull ? (DateTime?)null : Convert.ToDateTime(dbtmBgData);		// Дата начала действия счета

			SavedPropColl.SetDinProp(this);
		}

		/// <summary>
		/// Parses any value through its text form with decimal.TryParse. Null, DBNull (empty text)
		/// or unparsable text all give nullVal, which defaults to 0. For example, a boxed 1507
		/// gives 1507 and DBNull gives 0. The catch also covers a ToString that throws.
		/// </summary>
		private decimal _getDecimal(object val, decimal nullVal = 0)
		{
			decimal retVal = nullVal;
			if (val != null)
				try
				{
					if (!(decimal.TryParse(val.ToString(), out retVal)))
						retVal = nullVal;
				}
				catch (Exception)
				{
					retVal = nullVal;
				}
			return retVal;
		}

		#endregion // Overiden

		#endregion // Functions
	}
	#endregion // RSimpleAccount

	#region RSimpleAccsCollection

	public class RSimpleAccCollection : ObservableCollectionAdv<RSimpleAccount>
	{
		/// <summary>
		/// The department id and type given to the first constructor are handed to the read service
		/// on every Load.
		/// </summary>
		private decimal _departmentId;
		private decimal _departmentTypeId;

		#region .ctor

		public RSimpleAccCollection(decimal DepId, decimal DepTypeId)
		{
			_departmentId = DepId;
			_departmentTypeId = DepTypeId;
		}

		public RSimpleAccCollection(IEnumerable<RSimpleAccount> colAccs)
		{
			// This constructor sets no department ids, so they stay 0. Calling Load on such a
			// collection clears the wrapped accounts and queries with 0 and 0.
			if (colAccs != null)
				this.AddRange(colAccs);
		}
		#endregion // .ctor

		#region ICollection sample implementation

		public override void Load()
		{
			// Uses a provider from the current environment's pool.
			Load(REnvironment.Current.SaveProviderPool.GetProvider());
		}

		public override void Load(IRSaveProvider provider)
		{
			// Clearing first makes Load a full replace rather than an append.
			Clear();
			var svc = new RSimpleAccLoadService(_departmentId, _departmentTypeId);
			// The reader is disposed after the last row. Each Read advances it, and the per-row
			// overload builds one account from the current position.
			using (var rds = svc.GetDataReader(provider))
				while (rds.Read())
					Load(rds);
		}

		public override void Load(System.Data.IDataReader reader)
		{
			// A new account is created for each row and loaded from the reader at its current row
			// before it is added.
			RSimpleAccount acc = new RSimpleAccount();
			acc.Load(reader);			
			this.Add(acc);
		}
		#endregion // ICollection sample implementation

		#region IBDServices
		/// <summary>
		/// Binds this adapter to the named read collection, read as a view. Its two read-only
		/// properties supply the p_nMBID and p_nMBST parameters from the values fixed in the
		/// constructor.
		/// </summary>
		[RReadCollection("Division.DepSimpleAccounts_GetCRS", Method = RReadMethod.View)]
		internal class RSimpleAccLoadService : RCollectionServiceAdapter
		{
			private decimal _departmentId;
			private decimal _departmentTypeId;

			public RSimpleAccLoadService(decimal DepId, decimal DepTypeId)
			{
				_departmentId = DepId;
				_departmentTypeId = DepTypeId;
			}

			/// <summary>
			/// ИД подразделения
			/// </summary>
			[RServiceProperty("p_nMBID")]
			public decimal DepartmentId
			{
				get { return _departmentId; }
			}

			/// <summary>
			/// ИД Тип Подразделения
			/// </summary>
			[RServiceProperty("p_nMBST")]
			public decimal DepartmentTypeId
			{
				get { return _departmentTypeId; }
			}
		}

		#endregion // IBDServices
	}
	#endregion // RSimpleAccsCollection
}
