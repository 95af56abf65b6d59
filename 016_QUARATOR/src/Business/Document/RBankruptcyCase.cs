/*
 * Holds a bankruptcy case as an editable business object. Its details and links to other objects
 * are kept as IDs and resolved lazily on first read, and five permission flags are packed into one
 * character string. VirtLoad with a provider fetches a single row through the load service and
 * hands it to Load, whose record overload fills every field straight from the columns without
 * going through the setters. Setters raise change notifications and set m_IsChanged, and IsChanged
 * also compares the limit sum with the snapshot taken at load or save. VirtSave reserves an ID for
 * a new case, writes every field through the insert or update service, then clears the change
 * markers before calling the base save.
 */
using System;
using System.Linq;
using System.Text;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document.Internal.Service;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;

namespace QUARATOR.Business.Document
{
	/// <summary>
	/// Дело о банкротстве: the bankrupt, the case manager, the court's decision, the restriction
	/// type it puts on the bankrupt's accounts with its debit limit, and the permissions the case
	/// grants.
	/// </summary>
	public class RBankruptcyCase : RBusinessObject<BankruptcyCaseState>, IBankruptcyCase
	{
		/// <summary>
		/// Positions of the permissions in the stored flag string, after the "001" prefix that
		/// every document of the arrest package writes.
		/// </summary>
		private const int PermissionOfLendingPosition = 3;
		private const int OverLimitPosition = 4;
		private const int AllAccountsPosition = 5;
		private const int CaseManagerAllAccountsPosition = 6;
		private const int OpeningAccountsPosition = 7;

		/// <summary>
		/// Eight slots let a position index the flag string directly; slots 0 to 2 stand for the
		/// prefix and no property reads them.
		/// </summary>
		private readonly bool[] m_Permissions = new bool[8];
		private DateTime? m_PublishDate;
		private string m_CaseNumber;
		private string m_Court;
		private string m_Comment;
		/// <summary>
		/// The bankrupt needs both its ID and its type ID to be resolved, and both are written
		/// twice on save, as the bankrupt and as the debtor.
		/// </summary>
		private long m_BankruptcyID;
		private long m_BankruptcyTypeID;
		/// <summary>
		/// The case manager is resolved by ID alone, so no type ID is kept for it.
		/// </summary>
		private decimal m_BankruptcyCaseManagerID;
		private long m_TypicalRestrictID;
		/// <summary>
		/// Null means no decision; the value is read from and written to a text column.
		/// </summary>
		private decimal? m_DecisionTypeID;
		private RSum m_DebitTransactionLimitAmount;
		private INatural m_Bankruptcy;
		private INatural m_BankruptcyCaseManager;
		private ITypicalRestriction m_TypicalRestriction;
		private IUserCollectionItem m_DecisionType;
		/// <summary>
		/// Set by every property setter and cleared only after a write in VirtSave; loading assigns
		/// fields directly and never sets it.
		/// </summary>
		private bool m_IsChanged;
		/// <summary>
		/// The limit in minimal units as last loaded or saved. IsChanged compares against it
		/// because edits made to the sum object pass through no setter here.
		/// </summary>
		private decimal? m_SavedLimitInMinimalUnit;

		public RBankruptcyCase()
			: base(ObjectUsingMode.Edit)
		{
		}

		/// <param name="id">id; 0 for a new case</param>
		public RBankruptcyCase(decimal id)
			: base(id, ObjectUsingMode.Edit)
		{
		}

		/// <summary>
		/// Creates the limit sum in the resident currency, so DebitTransactionLimitAmount is not
		/// null even for a case that is never loaded.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			SetTypeID(RObjectStandardTypes.BankruptcyCase);
			m_DebitTransactionLimitAmount = new RSum(RCurrency.ResidentCurrency);
		}

		#region Разрешения
		/// <summary>
		/// Reads go through CheckLoad, so a case built from an ID is loaded before its flags are
		/// used.
		/// </summary>
		private bool GetPermission(int position)
		{
			CheckLoad();
			return m_Permissions[position];
		}

		/// <summary>
		/// Marks the case changed; unlike a read, it does not trigger a load.
		/// </summary>
		private void SetPermission(int position, bool value)
		{
			m_Permissions[position] = value;
			m_IsChanged = true;
		}

		/// <summary>Разрешение кредитования</summary>
		public bool PermissionOfLending
		{
			get { return GetPermission(PermissionOfLendingPosition); }
			set
			{
				SetPermission(PermissionOfLendingPosition, value);
				NotifyPropertyChanged(() => PermissionOfLending);
			}
		}

		/// <summary>Разрешение расходных операций сверх лимита</summary>
		public bool AuthorizationForDebitTransactionsOverLimit
		{
			get { return GetPermission(OverLimitPosition); }
			set
			{
				SetPermission(OverLimitPosition, value);
				NotifyPropertyChanged(() => AuthorizationForDebitTransactionsOverLimit);
			}
		}

		/// <summary>Разрешение расходных операций по всем счетам</summary>
		public bool AuthorizationForDebitTransactionsForAllAccounts
		{
			get { return GetPermission(AllAccountsPosition); }
			set
			{
				SetPermission(AllAccountsPosition, value);
				NotifyPropertyChanged(() => AuthorizationForDebitTransactionsForAllAccounts);
			}
		}

		/// <summary>Разрешение расходных операций по всем счетам конкурсному управляющему</summary>
		public bool AuthorizationForDebitTransactionsByCaseManagerForAllAccounts
		{
			get { return GetPermission(CaseManagerAllAccountsPosition); }
			set
			{
				SetPermission(CaseManagerAllAccountsPosition, value);
				NotifyPropertyChanged(() => AuthorizationForDebitTransactionsByCaseManagerForAllAccounts);
			}
		}

		/// <summary>Разрешение открытия счетов</summary>
		public bool PermissionForOpeningAccounts
		{
			get { return GetPermission(OpeningAccountsPosition); }
			set
			{
				SetPermission(OpeningAccountsPosition, value);
				NotifyPropertyChanged(() => PermissionForOpeningAccounts);
			}
		}

		/// <summary>
		/// "001" followed by one '0' or '1' per permission.
		/// </summary>
		internal string StringFlags
		{
			// Example: with lending and all-accounts permitted, the string is "001" + "10100" =
			// "00110100".
			get
			{
				StringBuilder result = new StringBuilder("001");
				for (int position = PermissionOfLendingPosition; position < m_Permissions.Length; position++)
				{
					result.Append(GetPermission(position) ? '1' : '0');
				}
				return result.ToString();
			}
			// Only the characters at positions 3 to 7 are read, and the prefix is ignored. A null
			// or short string leaves the missing permissions false, so "0011" sets only lending.
			// It does not set m_IsChanged, so loading the flags leaves the case unchanged.
			set
			{
				for (int position = PermissionOfLendingPosition; position < m_Permissions.Length; position++)
				{
					m_Permissions[position] = value != null && value.Length > position && value[position] == '1';
				}
			}
		}
		#endregion

		#region Реквизиты дела
		/// <summary>Дата публикации сведений о банкротстве</summary>
		public DateTime? PublishDate
		{
			get
			{
				CheckLoad();
				return m_PublishDate;
			}
			set
			{
				m_PublishDate = value;
				m_IsChanged = true;
				NotifyPropertyChanged(() => PublishDate);
			}
		}

		/// <summary>Номер дела</summary>
		public string CaseNumber
		{
			get
			{
				CheckLoad();
				return m_CaseNumber;
			}
			set
			{
				m_CaseNumber = value;
				m_IsChanged = true;
				NotifyPropertyChanged(() => CaseNumber);
			}
		}

		/// <summary>Арбитражный суд</summary>
		public string Court
		{
			get
			{
				CheckLoad();
				return m_Court;
			}
			set
			{
				m_Court = value;
				m_IsChanged = true;
				NotifyPropertyChanged(() => Court);
			}
		}

		public string Comment
		{
			get
			{
				CheckLoad();
				return m_Comment;
			}
			set
			{
				m_Comment = value;
				m_IsChanged = true;
				NotifyPropertyChanged(() => Comment);
			}
		}

		/// <summary>Банкрот</summary>
		[RValidateProperty]
		public INatural Bankruptcy
		{
			get
			{
				CheckLoad();
				// Resolved once through the factory with both IDs. If the result is not an
				// INatural, the field stays null and the lookup repeats on the next read.
				if (m_Bankruptcy == null && m_BankruptcyID != 0)
				{
					m_Bankruptcy = RBusinessObjectFactory.Current.GetObject(m_BankruptcyID, m_BankruptcyTypeID) as INatural;
				}
				return m_Bankruptcy;
			}
			set
			{
				m_Bankruptcy = value;
				// The ID is narrowed to long for storage. Setting null clears both IDs, so the
				// getter will not reload the old object.
				m_BankruptcyID = value != null ? (long)value.ID : 0;
				m_BankruptcyTypeID = value != null ? value.TypeID : 0;
				m_IsChanged = true;
				NotifyPropertyChanged(() => Bankruptcy);
			}
		}

		/// <summary>Конкурсный управляющий</summary>
		public INatural BankruptcyCaseManager
		{
			get
			{
				CheckLoad();
				if (m_BankruptcyCaseManager == null && m_BankruptcyCaseManagerID != 0)
				{
					m_BankruptcyCaseManager = RBusinessObjectFactory.Current.GetObject<INatural>(m_BankruptcyCaseManagerID);
				}
				return m_BankruptcyCaseManager;
			}
			set
			{
				m_BankruptcyCaseManager = value;
				m_BankruptcyCaseManagerID = value != null ? value.ID : 0;
				m_IsChanged = true;
				NotifyPropertyChanged(() => BankruptcyCaseManager);
			}
		}

		/// <summary>Решение суда</summary>
		public IUserCollectionItem DecisionType
		{
			get
			{
				CheckLoad();
				if (m_DecisionType == null && m_DecisionTypeID != null)
				{
					// The stored decimal ID is narrowed to int for the lookup in the decision-type
					// user collection.
					m_DecisionType = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.BankruptcyDecisionTypes).FindByID((int)m_DecisionTypeID.Value) as IUserCollectionItem;
				}
				return m_DecisionType;
			}
			set
			{
				m_DecisionType = value;
				m_DecisionTypeID = value != null ? value.ID : (decimal?)null;
				m_IsChanged = true;
				NotifyPropertyChanged(() => DecisionType);
			}
		}

		/// <summary>Вид ограничения, накладываемого на счета банкрота</summary>
		public ITypicalRestriction TypicalRestriction
		{
			get
			{
				CheckLoad();
				if (m_TypicalRestriction == null && m_TypicalRestrictID != 0)
				{
					m_TypicalRestriction = RBusinessObjectFactory.Current.GetObject<ITypicalRestriction>(m_TypicalRestrictID);
				}
				return m_TypicalRestriction;
			}
			set
			{
				m_TypicalRestriction = value;
				m_TypicalRestrictID = value != null ? (long)value.ID : 0;
				m_IsChanged = true;
				NotifyPropertyChanged(() => TypicalRestriction);
			}
		}

		/// <summary>Лимит расходных операций</summary>
		public ISum DebitTransactionLimitAmount
		{
			// There is only a getter: callers edit the returned sum in place, which is why
			// IsChanged compares amounts instead of relying on m_IsChanged.
			get
			{
				CheckLoad();
				return m_DebitTransactionLimitAmount;
			}
		}
		#endregion

		#region Загрузка, сохранение, удаление
		protected override void VirtLoad(IRSaveProvider provider)
		{
			// Reads one row by ID. No row means the case does not exist, and an
			// RDBNotFoundException is raised instead of leaving an empty object.
			RBankruptcyCaseLoadService service = new RBankruptcyCaseLoadService(ID);
			using (IRDataReader reader = service.GetDataReader(provider))
			{
				if (!reader.Read())
				{
					throw new RDBNotFoundException("Не найдено дело о банкротстве с идентификатором " + ID);
				}
				// The cast picks the Load overload that takes a record.
				this.Load((System.Data.IDataRecord)reader);
			}
		}

		protected override void VirtLoad(System.Data.IDataRecord reader)
		{
			// Fields are assigned directly instead of through the setters, so no change
			// notifications are raised and m_IsChanged stays as it was.
			SetID(Convert.ToDecimal(reader["N42DOID"]));
			SetTypeID(Convert.ToInt64(reader["N42OBTP"]));
			ApplicationStateID = Convert.ToInt32(reader["N42SCDE"]);
			Name = Convert.ToString(reader["N42DOCN"]);
			// Goes through the StringFlags setter, which decodes positions 3 to 7 of the stored
			// string.
			StringFlags = Convert.ToString(reader["N42FLAG"]);
			m_CaseNumber = Convert.ToString(reader["N42DOCD"]);
			m_Court = Convert.ToString(reader["N80SDPT"]);
			// Nullable columns map to null or 0, and the lazy getters treat 0 as no linked object.
			m_PublishDate = reader["N42DTST"] == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(reader["N42DTST"]);
			m_BankruptcyID = reader["N42MBID"] == DBNull.Value ? 0 : Convert.ToInt64(reader["N42MBID"]);
			m_BankruptcyTypeID = reader["N42MBST"] == DBNull.Value ? 0 : Convert.ToInt64(reader["N42MBST"]);
			m_BankruptcyCaseManagerID = reader["N80BAID"] == DBNull.Value ? 0 : Convert.ToDecimal(reader["N80BAID"]);
			m_TypicalRestrictID = reader["N42DOBR"] == DBNull.Value ? 0 : Convert.ToInt64(reader["N42DOBR"]);
			// The decision is kept as text. An empty value means none, and a non-numeric one makes
			// Convert.ToDecimal throw.
			string decision = Convert.ToString(reader["N42DOCA"]);
			m_DecisionTypeID = string.IsNullOrEmpty(decision) ? (decimal?)null : Convert.ToDecimal(decision);
			m_Comment = Convert.ToString(reader["N42COMM"]);

			// A fresh sum replaces the previous one, so a reload discards unsaved edits to the
			// limit; a null column leaves its amount unset.
			m_DebitTransactionLimitAmount = new RSum(RCurrency.ResidentCurrency);
			if (reader["N80SSUM"] != DBNull.Value)
			{
				m_DebitTransactionLimitAmount.AmountInMinimalUnit = Convert.ToDecimal(reader["N80SSUM"]);
			}
			// Snapshot for IsChanged, taken after the amount is set, so a freshly loaded case
			// compares as unchanged.
			m_SavedLimitInMinimalUnit = m_DebitTransactionLimitAmount.AmountInMinimalUnit;
		}

		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection result = base.VirtCheckValue(propName, propValue);

			// Only the Bankruptcy property is checked here, matched by case-insensitive name; a
			// deleted case skips the check.
			if (!Deleted && string.Compare(propName, GetPropertyName(() => Bankruptcy), true) == 0 && Bankruptcy == null)
			{
				result.Add(new RError("TEXT", "Не задан банкрот"));
			}

			return result;
		}

		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
		{
			IErrorCollection result = base.VirtValidateBeforeSaving(provider);

			// A debit limit is required unless debits over the limit are allowed.
			if (!AuthorizationForDebitTransactionsOverLimit && DebitTransactionLimitAmount.Amount == null)
			{
				result.Add(new RError("TEXT", "Не задана сумма ограничения"));
			}

			return result;
		}

		/// <summary>
		/// The permissions, the linked objects, the case's details and the decision are not saved
		/// properties, so their changes are tracked here; the debit limit is edited in its sum and
		/// compared with the one last read or saved.
		/// </summary>
		protected override bool IsChanged()
		{
			return base.IsChanged() || m_IsChanged || m_DebitTransactionLimitAmount?.AmountInMinimalUnit != m_SavedLimitInMinimalUnit;
		}

		protected override void VirtDelete(IRSaveProvider pConnection)
		{
			new RBankruptcyCaseDeleteService(ID).Execute(pConnection);
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			// An existing case with no changes skips the write but still reaches base.VirtSave.
			if (New || Changed)
			{
				// The insert returns no key, so a new case reserves its document ID first.
				if (New)
				{
					SetID(RCollectDocument.GetNextDocumentID());
				}

				// The update service is used through the insert service's type, so both take the
				// same parameters set below.
				RBankruptcyCaseInsertService service = New
					? new RBankruptcyCaseInsertService(ID)
					: new RBankruptcyCaseUpdateService(ID);

				service.State = ApplicationStateID;
				service.TypeID = TypeID;
				service.Name = Name;
				service.Flags = StringFlags;
				service.ExecutiveDocumentNumber = CaseNumber;
				service.ExecutiveDocumentStartDate = PublishDate;
				service.ExecutiveDocumentSourceDepartment = Court;
				// The bankrupt is written twice, as the bankrupt and as the debtor, with the same
				// ID and type ID.
				service.BankruptcyID = m_BankruptcyID;
				service.BankruptcyTypeID = m_BankruptcyTypeID;
				service.DebtorID = m_BankruptcyID;
				service.DebtorTypeID = m_BankruptcyTypeID;
				service.Commnet = Comment;
				service.Dummy = 0;
				// The limit goes in minimal units, together with its currency's ID.
				service.Summa = DebitTransactionLimitAmount.AmountInMinimalUnit;
				service.CurrencyID = DebitTransactionLimitAmount.Currency.ID;
				service.BankruptcyCaseManagerID = m_BankruptcyCaseManagerID;
				service.TypicalRestrictID = m_TypicalRestrictID;
				// Written back as whole-number text, the form VirtLoad reads; for example, 12
				// becomes "12".
				service.DecisionTypeString = m_DecisionTypeID != null ? Convert.ToInt64(m_DecisionTypeID.Value).ToString() : null;

				service.Execute(pConnection);
				// The markers are cleared only after Execute returns, so a write that throws
				// leaves the case marked changed.
				m_IsChanged = false;
				m_SavedLimitInMinimalUnit = DebitTransactionLimitAmount.AmountInMinimalUnit;
			}

			base.VirtSave(pConnection);
		}
		#endregion
	}
}
