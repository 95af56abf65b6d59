/*
 * Models an arrest or search order on a debtor's accounts as a business object: one database row
 * for the document plus a single restriction whose account links name the accounts arrested.
 * VirtLoad fills the properties from the row, and VirtSave writes them through the insert or
 * update service, then syncs links and saves the rest through the base class. The debtor account
 * numbers the user enters, or all the debtor's accounts for a search, drive MakeAutoRestrictions,
 * which marks restriction links live or deleted to match accounts read from the database.
 * AccountsInArrest lazily builds one AccountInArrest per live link. A change of amount, currency,
 * account numbers or the search flag marks the links for rebuild and drops that cached list;
 * SyncObject guards both lazy builds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Document.Internal.Service;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.FinancialMonitoring;

namespace QUARATOR.Business.Document
{
	/// <summary>
	/// Business object for an arrest (or search) order on a debtor's accounts: holds the debtor,
	/// the bailiff, the court-document details and one object restriction whose SourceSum is the
	/// amount to arrest and whose TempSum is the amount arrested, and builds the per-account view
	/// of what the arrest takes. The collect document keeps its debtor accounts in the same
	/// collection type.
	/// </summary>
	[RSavedClassPropertyAttribute("N42DOCN", "Name")]
	public class RArrestDocument : RBusinessObject<ArrestState>, IArrestDocument
	{
		[Flags]
		enum RArrestFlags : uint
		{
			/// <summary>
			/// Bits 0x08, 0x10 and 0x20 map to positions 3, 4 and 5 of the saved flag string; no
			/// other bits are used.
			/// </summary>
			NoBits = 0x00000000,
			BailiffPresent = 0x00000008, // Присутствует пристав-исполнитель ( 1 - да, 0 - нет )
			Arrest = 0x00000010, // Арест счетов
			Search = 0x00000020, // Розыск счетов
		}

		private RArrestFlags m_Flags = 0;
		private string m_Comment;
		private long m_DebtorID;
		private long m_DebtorTypeID;
		/// <summary>
		/// Created once in Initialize and never replaced, so the collection handed out through
		/// DebtorAccountNumbers stays the live one.
		/// </summary>
		private RArrestedAccountCollection m_DebtorAccountNumbers;
		private DateTime? m_ExecutiveDocumentStartDate;
		private DateTime? m_ExecutiveDocumentFinishDate;
		private string m_ExecutiveDocumentNumber;
		private string m_ExecutiveDocumentSourceDepartment;
		private DateTime? m_StartDate;
		private IOSPEntry m_BailiffDepartment;
		private long m_ApplicantID;
		private long m_ApplicantTypeID;
		private long m_TypicalRestrictID;
		private string m_BailiffDocumentNumber;
		private DateTime? m_BailiffDocumentDate;
		private decimal m_BailiffID;
		private INatural m_Bailiff;
		private IObject m_Applicant;
		private IObject m_Debtor;
		private ITypicalRestriction m_TypicalRestriction;
		/// <summary>
		/// Cached first restriction; its SourceSum is subscribed to through the Restriction setter.
		/// </summary>
		private RObjectRestriction m_Restriction;
		private long? m_FileReceiveID;
		private ObjectSource m_Source;
		/// <summary>
		/// Cached per-account views; null means they are built on the next read.
		/// </summary>
		private List<AccountInArrest> m_AccountInArrests;
		private long m_ExchangeRateGroupID;
		private DateTime m_OperDate;
		/// <summary>
		/// Set when the restriction's account links no longer match the debtor accounts;
		/// MakeAutoRestrictions clears it after a successful rebuild.
		/// </summary>
		private bool m_bIsRestrictionsInvalid;

		#region Конструкторы
		public RArrestDocument()
			: base(ObjectUsingMode.Edit)
		{
		}

		/// <param name="id">id; 0 for a new document</param>
		/// <param name="usingMode">usingMode</param>
		/// <param name="operDate">operating date on which the accounts' available amounts are read</param>
		public RArrestDocument(decimal id, ObjectUsingMode usingMode, DateTime operDate)
			: base(id, usingMode)
		{
			m_OperDate = operDate;
		}
		#endregion

		protected override void Initialize()
		{
			base.Initialize();

			SetTypeID(RObjectStandardTypes.ArrestDocument);

			// A new document starts with the default restriction type; the TypicalRestriction
			// object itself is loaded later from this ID.
			ITypicalRestriction typicalRestrict = GetDefaultTypeRestriction();
			if (typicalRestrict != null)
			{
				m_TypicalRestrictID = Convert.ToInt64(typicalRestrict.ID);
			}

			m_DebtorAccountNumbers = new RArrestedAccountCollection(this);

			// From here on, changes to Summa, CurrencyID, DebtorAccountNumber or IsSearch
			// invalidate the account links and views.
			PropertyChanged += new PropertyChangedEventHandler(RArrestDocument_PropertyChanged);
		}

		/// <summary>
		/// Picks a working restriction type of the restriction category, preferring a user-defined
		/// one over a standard one; null when there is none.
		/// </summary>
		private ITypicalRestriction GetDefaultTypeRestriction()
		{
			// Materialised so the list can be searched twice below.
			List<ITypicalRestriction> restrictions = REnvironment.Current.SystemPreferences.TypicalRestrictionCollection
				.Where(restriction => restriction.LimitCategory == TypicalRestricitonCategory.TypicalRestrictionForArrest
					&& restriction.State == TypicalRestrictionState.Active)
				.ToList();

			// Example: active types [standard A, user B] give B; [standard A] alone gives A; an
			// empty list gives null.
			return restrictions.FirstOrDefault(restriction => !restriction.IsStandard)
				?? restrictions.FirstOrDefault(restriction => restriction.IsStandard);
		}

		private void RArrestDocument_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// These properties decide which accounts are linked and what each can give, so any of
			// them invalidates both.
			if (e.PropertyName == "Summa" || e.PropertyName == "CurrencyID" || e.PropertyName == "DebtorAccountNumber" || e.PropertyName == "IsSearch")
			{
				lock (SyncObject)
				{
					DeleteLinksAndRestrictions();
					ResetAccountsInArrest();
				}
			}
		}

		/// <summary>
		/// Marks the account links for rebuild: for a known debtor, on a new document or one of the
		/// default source.
		/// </summary>
		private void DeleteLinksAndRestrictions()
		{
			// Nothing can be matched without a debtor; a saved document from a source other than
			// User keeps its links as loaded.
			if (DebtorID != 0 && (New || Source == ObjectSource.User))
			{
				m_bIsRestrictionsInvalid = true;
			}
		}

		private void ResetAccountsInArrest()
		{
			if (m_AccountInArrests != null)
			{
				foreach (AccountInArrest accountInArrest in new List<AccountInArrest>(m_AccountInArrests))
				{
					// Detaching unsubscribes each view from the restriction so dropped views stop
					// reacting to its changes.
					accountInArrest.Detach();
				}
			}
			m_AccountInArrests = null;

			// Bindings that reread AccountsInArrest rebuild the list, since it is now null.
			RaisePropertyChanged(() => AccountsInArrest);
		}

		/// <summary>
		/// Forces a rebuild of the account links on the next access.
		/// </summary>
		internal void ResetRestrictions()
		{
			// Unlike DeleteLinksAndRestrictions, this ignores the debtor and source conditions.
			m_bIsRestrictionsInvalid = true;
			ResetAccountsInArrest();
		}

		internal void RaiseDebtorAccountPropertyChanged()
		{
			// Raised when an account number in the collection changes or an entry is removed;
			// DebtorAccountNumber is a name the document's own change handler reacts to.
			RaisePropertyChanged(() => DebtorAccountNumber);
		}

		private void MakeAutoRestrictions()
		{
			// The view path uses a fresh provider and the environment's operating date; the save
			// path calls the overload with its own provider and the script state's ODDT.
			if (m_bIsRestrictionsInvalid)
				using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
					MakeAutoRestrictions(provider, REnvironment.Current.OperDate);
		}

		/// <summary>
		/// Makes the restriction's account links match the debtor accounts named in
		/// DebtorAccountNumbers (all the debtor's accounts for a search): links for named accounts
		/// are kept or added, every other account link is marked deleted.
		/// </summary>
		private void MakeAutoRestrictions(IRSaveProvider provider, DateTime operDate)
		{
			// Repeated here because VirtSave calls this overload directly.
			if (!m_bIsRestrictionsInvalid)
			{
				return;
			}

			// Reading Restriction creates a working restriction when the document has none.
			RObjectRestriction restriction = Restriction;
			if (restriction.New)
			{
				// Only a restriction that is still new gets the operating date as its begin date;
				// a saved one keeps its own.
				restriction.BeginDate = operDate;
			}

			// Blank numbers are ignored, and matching here is exact and case-sensitive, unlike the
			// case-insensitive de-duplication in DebtorAccountNumber.
			HashSet<string> accountNumbers = new HashSet<string>(m_DebtorAccountNumbers
				.Where(account => !string.IsNullOrWhiteSpace(account.AccountNumber))
				.Select(account => account.AccountNumber));

			List<long> accountCodes = new List<long>();
			RArrestDocumentLoadDebtorAccountsService service = new RArrestDocumentLoadDebtorAccountsService(DebtorID, DebtorTypeID);
			using (IRDataReader reader = service.GetDataReader(provider))
			{
				while (reader.Read())
				{
					string accountNumber = Convert.ToString(reader["N67ACCN"]);
					// Example: with search off, named numbers {A, B} and debtor accounts A and C,
					// only A's code is kept; with search on, A and C both are.
					if (IsSearch || accountNumbers.Contains(accountNumber))
					{
						accountCodes.Add(Convert.ToInt64(reader["N67ACNC"]));
					}
				}
			}

			// Every account link is marked deleted first and matched ones are revived below, so
			// accounts dropped from the list end up deleted; links to other kinds of member are
			// untouched.
			foreach (IObjectLink gObj in restriction.ObjectLinkCollection)
			{
				if (gObj.Member is IAccount)
				{
					gObj.Deleted = true;
				}
			}

			foreach (long accountCode in accountCodes)
			{
				// A code that does not resolve to an account is skipped.
				IAccount clientAccount = RAccount.GetAccount((decimal)accountCode);
				if (clientAccount != null)
				{
					IObjectLink accountLink = null;
					// The loop does not stop at the first match, so every existing link to the
					// same account is revived.
					foreach (IObjectLink gObj in restriction.ObjectLinkCollection)
					{
						if (gObj.Member is IAccount && gObj.Member.Equals(clientAccount))
						{
							accountLink = gObj;
							accountLink.Deleted = false;
						}
					}

					if (accountLink == null)
					{
						// A link is added only when no existing link, deleted or live, points to
						// the account.
						restriction.AddAccount(clientAccount);
					}
				}
			}

			// The restriction is undeleted even when no account matched.
			restriction.Deleted = false;
			// Cleared only at the end, so an exception above leaves the flag set and the next
			// access retries.
			m_bIsRestrictionsInvalid = false;
		}

		/// <summary>
		/// One AccountInArrest per live account link of the non-deleted restrictions, built once and
		/// kept until the links change.
		/// </summary>
		private List<AccountInArrest> GetAccountsInArrest()
		{
			// Double-checked: a lock-free read first, then a second read under the lock before
			// building.
			List<AccountInArrest> result = m_AccountInArrests;
			if (result == null)
			{
				lock (SyncObject)
				{
					result = m_AccountInArrests;
					if (result == null)
					{
						result = new List<AccountInArrest>();
						// The links are synced before they are read, so the views reflect the
						// current account numbers.
						MakeAutoRestrictions();
						foreach (RObjectRestriction restriction in ObjectRestrictionCollection)
						{
							if (restriction.Deleted)
							{
								continue;
							}
							foreach (IObjectLink gObj in restriction.ObjectLinkCollection)
							{
								IAccount account = gObj.Member as IAccount;
								if (!gObj.Deleted && account != null)
								{
									// Views are editable only for documents whose source is User.
									result.Add(new AccountInArrest(gObj, restriction, account, Source == ObjectSource.User, m_ExchangeRateGroupID, m_OperDate));
								}
							}
						}
						// Published only once fully built, so a lock-free reader never sees a
						// partial list.
						m_AccountInArrests = result;
					}
				}
			}
			return result;
		}

		public ICollection AccountsInArrest
		{
			get { return GetAccountsInArrest(); }
		}

		/// <summary>
		/// Adds an empty-number entry for the user to fill in.
		/// </summary>
		internal RArrestedAccount AddAccount()
		{
			// No change is raised for the empty entry; the document hears of it when a number is
			// typed through AccountNumber.
			RArrestedAccount result = new RArrestedAccount(string.Empty, m_DebtorAccountNumbers);
			m_DebtorAccountNumbers.Add(result);
			return result;
		}

		internal void RemoveAccount(RArrestedAccount account)
		{
			// Remove returns false for an entry not in the list, and then nothing is raised.
			if (m_DebtorAccountNumbers.Remove(account))
			{
				RaiseDebtorAccountPropertyChanged();
			}
		}

		#region Флаги
		/// <summary>
		/// Positions 0 to 2 are always "001" (sequence, subtype, blank form); positions 3, 4 and 5
		/// carry the bailiff, arrest and search flags.
		/// </summary>
		[RSavedProperty("N42FLAG", "StringFlags")]
		private string StringFlags
		{
			get
			{
				// Example: bailiff present, arrest on, search off gives "001110".
				StringBuilder resultBuilder = new StringBuilder("001");
				resultBuilder.Append(IsBailiffPresent ? '1' : '0');
				resultBuilder.Append(IsArrest ? '1' : '0');
				resultBuilder.Append(IsSearch ? '1' : '0');
				return resultBuilder.ToString();
			}
		}

		/// <summary>
		/// A null or empty string leaves the flags unchanged; a missing position or any character
		/// other than '1' reads as false.
		/// </summary>
		private void SetStringFlags(string flags)
		{
			// Example: "0011" sets bailiff present, and arrest and search false, because positions
			// 4 and 5 are missing.
			if (!string.IsNullOrEmpty(flags))
			{
				IsBailiffPresent = flags.Length > 3 && flags[3] == '1';
				IsArrest = flags.Length > 4 && flags[4] == '1';
				IsSearch = flags.Length > 5 && flags[5] == '1';
			}
		}

		private RArrestFlags Flags
		{
			get
			{
				CheckLoad();
				return m_Flags;
			}
			set
			{
				m_Flags = value;
			}
		}

		/// <summary>
		/// Признак того, что присутствует пристав-исполнитель
		/// </summary>
		public bool IsBailiffPresent
		{
			get { return BitUtility.BitGet(Flags, RArrestFlags.BailiffPresent); }
			set
			{
				// Bailiff, BailiffDocumentDate and BailiffDocumentNumber are notified too, because
				// their getters return null while this flag is off.
				Flags = BitUtility.SetFlag(Flags, RArrestFlags.BailiffPresent, value);
				NotifyPropertyChanged(() => IsBailiffPresent);
				NotifyPropertyChanged(() => Bailiff);
				NotifyPropertyChanged(() => BailiffDocumentDate);
				NotifyPropertyChanged(() => BailiffDocumentNumber);
			}
		}

		/// <summary>
		/// Признак ареста счетов
		/// </summary>
		public bool IsArrest
		{
			get { return BitUtility.BitGet(Flags, RArrestFlags.Arrest); }
			set
			{
				Flags = BitUtility.SetFlag(Flags, RArrestFlags.Arrest, value);
				NotifyPropertyChanged(() => IsArrest);
			}
		}

		/// <summary>
		/// Признак розыска счетов: арест ложится на все счета должника
		/// </summary>
		public bool IsSearch
		{
			get { return BitUtility.BitGet(Flags, RArrestFlags.Search); }
			set
			{
				// The document's handler reacts to IsSearch, because a search links all the
				// debtor's accounts instead of the named ones.
				Flags = BitUtility.SetFlag(Flags, RArrestFlags.Search, value);
				NotifyPropertyChanged(() => IsSearch);
			}
		}
		#endregion

		#region Должник
		[RSavedProperty("N42CLID")]
		public long DebtorID
		{
			get
			{
				CheckLoad();
				return m_DebtorID;
			}
			private set
			{
				m_DebtorID = value;
				NotifyPropertyChanged(() => DebtorID);
			}
		}

		[RSavedProperty("N42CLTP")]
		public long DebtorTypeID
		{
			get
			{
				CheckLoad();
				return m_DebtorTypeID;
			}
			private set
			{
				m_DebtorTypeID = value;
				NotifyPropertyChanged(() => DebtorTypeID);
			}
		}

		/// <summary>
		/// Должник, то есть владелец арестовываемых счетов
		/// </summary>
		[RValidateProperty]
		public IObject Debtor
		{
			get
			{
				// Both ID and type must be non-zero; the object is cached after the first fetch.
				if (m_Debtor == null && DebtorID != 0 && DebtorTypeID != 0)
				{
					m_Debtor = RBusinessObjectFactory.Current.GetObject(DebtorID, DebtorTypeID);
				}
				return m_Debtor;
			}
			set
			{
				// Old values are kept so that assigning the same debtor again raises no Debtor or
				// DebtorAccountNumber change, though the ID setters still notify.
				decimal oldID = DebtorID;
				long oldTypeID = DebtorTypeID;

				m_Debtor = value;
				DebtorID = Convert.ToInt64(m_Debtor != null ? m_Debtor.ID : 0);
				DebtorTypeID = m_Debtor != null ? m_Debtor.TypeID : 0;

				if (oldID != DebtorID || oldTypeID != DebtorTypeID)
				{
					NotifyPropertyChanged(() => Debtor);
					// Announcing DebtorAccountNumber invalidates the links, since the numbers now
					// belong to another debtor.
					NotifyPropertyChanged(() => DebtorAccountNumber);
				}
			}
		}

		/// <summary>
		/// Номера счетов должника через запятую, без пустых и повторов
		/// </summary>
		[RSavedProperty("N80ACCN")]
		internal string DebtorAccountNumber
		{
			get
			{
				CheckLoad();
				// Example: entries "abc", "ABC", " " and "def" give "abc,def"; the first spelling
				// of a duplicate wins.
				HashSet<string> numbers = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
				List<string> result = new List<string>();
				foreach (RArrestedAccount account in m_DebtorAccountNumbers)
				{
					if (!string.IsNullOrWhiteSpace(account.AccountNumber) && numbers.Add(account.AccountNumber))
					{
						result.Add(account.AccountNumber);
					}
				}
				return string.Join(",", result);
			}
			set
			{
				// A blank value leaves the list in place.
				if (!string.IsNullOrWhiteSpace(value))
				{
					// Split does not trim, so "a, b" stores " b" as typed; duplicates are kept in
					// the list and collapsed only when read.
					m_DebtorAccountNumbers.Clear();
					foreach (string number in value.Split(','))
					{
						m_DebtorAccountNumbers.Add(new RArrestedAccount(number, m_DebtorAccountNumbers));
					}
					RaiseDebtorAccountPropertyChanged();
				}
			}
		}

		public ICollection DebtorAccountNumbers
		{
			get
			{
				CheckLoad();
				// Returns the live collection, so edits through it change the document directly.
				return m_DebtorAccountNumbers;
			}
		}
		#endregion

		#region Исполнительный документ
		[RSavedProperty("N42DNRG")]
		public DateTime? ExecutiveDocumentStartDate
		{
			get
			{
				CheckLoad();
				return m_ExecutiveDocumentStartDate;
			}
			set
			{
				m_ExecutiveDocumentStartDate = value;
				NotifyPropertyChanged(() => ExecutiveDocumentStartDate);
			}
		}

		[RSavedProperty("N42DTEX")]
		public DateTime? ExecutiveDocumentFinishDate
		{
			get
			{
				CheckLoad();
				return m_ExecutiveDocumentFinishDate;
			}
			set
			{
				m_ExecutiveDocumentFinishDate = value;
				NotifyPropertyChanged(() => ExecutiveDocumentFinishDate);
			}
		}

		[RSavedProperty("N42DOCD")]
		public string ExecutiveDocumentNumber
		{
			get
			{
				CheckLoad();
				return m_ExecutiveDocumentNumber;
			}
			set
			{
				m_ExecutiveDocumentNumber = value;
				NotifyPropertyChanged(() => ExecutiveDocumentNumber);
			}
		}

		[RSavedProperty("N80SDPT")]
		public string ExecutiveDocumentSourceDepartment
		{
			get
			{
				CheckLoad();
				return m_ExecutiveDocumentSourceDepartment;
			}
			set
			{
				m_ExecutiveDocumentSourceDepartment = value;
				NotifyPropertyChanged(() => ExecutiveDocumentSourceDepartment);
			}
		}

		[RSavedProperty("N42COMM")]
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
				NotifyPropertyChanged(() => Comment);
			}
		}

		/// <summary>Дата принятия исполнительного документа</summary>
		[RSavedProperty("N42DTST")]
		public DateTime? StartDate
		{
			get
			{
				CheckLoad();
				return m_StartDate;
			}
			set
			{
				m_StartDate = value;
				NotifyPropertyChanged(() => StartDate);
			}
		}

		[RSavedProperty("N42FRID")]
		public long? FileReceiveID
		{
			get
			{
				CheckLoad();
				return m_FileReceiveID;
			}
			private set
			{
				m_FileReceiveID = value;
			}
		}

		[RSavedProperty("N42SOID")]
		public ObjectSource Source
		{
			get
			{
				CheckLoad();
				return m_Source;
			}
			private set
			{
				m_Source = value;
			}
		}
		#endregion

		#region Заявитель и пристав
		[RSavedProperty("N42MBID")]
		public long ApplicantID
		{
			get
			{
				CheckLoad();
				return m_ApplicantID;
			}
			private set
			{
				m_ApplicantID = value;
				NotifyPropertyChanged(() => ApplicantID);
			}
		}

		[RSavedProperty("N42MBST")]
		public long ApplicantTypeID
		{
			get
			{
				CheckLoad();
				return m_ApplicantTypeID;
			}
			private set
			{
				m_ApplicantTypeID = value;
				NotifyPropertyChanged(() => ApplicantTypeID);
			}
		}

		public IObject Applicant
		{
			get
			{
				if (m_Applicant == null && ApplicantID != 0 && ApplicantTypeID != 0)
				{
					m_Applicant = RBusinessObjectFactory.Current.GetObject(ApplicantID, ApplicantTypeID);
				}
				return m_Applicant;
			}
			set
			{
				m_Applicant = value;
				// The cached department is dropped so it is derived again from the new applicant.
				m_BailiffDepartment = null;
				ApplicantID = m_Applicant != null ? (long)m_Applicant.ID : 0;
				ApplicantTypeID = m_Applicant != null ? m_Applicant.TypeID : 0;
				NotifyPropertyChanged(() => Applicant);
			}
		}

		/// <summary>
		/// Подразделение пристава-исполнителя: заявитель, когда он отдел ОСП или НБРК
		/// </summary>
		public IOSPEntry BailiffDepartment
		{
			get
			{
				if (m_BailiffDepartment == null && ApplicantID != 0)
				{
					// Only the two OSP entry types yield a department; for any other type it stays
					// null and is re-checked on every read.
					switch ((RObjectStandardTypes)ApplicantTypeID)
					{
						case RObjectStandardTypes.ROSPEntry:
						case RObjectStandardTypes.RUnifiedOSPEntry:
							m_BailiffDepartment = (IOSPEntry)RBusinessObjectFactory.Current.GetObject(ApplicantID, ApplicantTypeID);
							break;
					}
				}
				return m_BailiffDepartment;
			}
			set
			{
				// The applicant cache is cleared so Applicant reloads from the new IDs.
				m_Applicant = null;
				m_BailiffDepartment = value;
				ApplicantID = value != null ? (long)value.ID : 0;
				ApplicantTypeID = value != null ? value.TypeID : 0;
				NotifyPropertyChanged(() => BailiffDepartment);
			}
		}

		[RSavedProperty("N80BNUM")]
		public string BailiffDocumentNumber
		{
			get
			{
				CheckLoad();
				// The stored value is kept while the flag is off and comes back when it is set
				// again; saving goes through this getter, so it sends null while the flag is off.
				return IsBailiffPresent ? m_BailiffDocumentNumber : null;
			}
			set
			{
				m_BailiffDocumentNumber = value;
				NotifyPropertyChanged(() => BailiffDocumentNumber);
			}
		}

		[RSavedProperty("N80BDAT")]
		public DateTime? BailiffDocumentDate
		{
			get
			{
				CheckLoad();
				return IsBailiffPresent ? m_BailiffDocumentDate : null;
			}
			set
			{
				m_BailiffDocumentDate = value;
				NotifyPropertyChanged(() => BailiffDocumentDate);
			}
		}

		[RSavedProperty("N80BAID")]
		public decimal BailiffID
		{
			get
			{
				CheckLoad();
				return m_BailiffID;
			}
			private set
			{
				m_BailiffID = value;
				NotifyPropertyChanged(() => BailiffID);
			}
		}

		/// <summary>
		/// Пристав-исполнитель; null, пока признак присутствия пристава снят
		/// </summary>
		public INatural Bailiff
		{
			get
			{
				// Returns null while the flag is off, even when a bailiff ID is stored.
				if (BailiffID == 0 || !IsBailiffPresent)
				{
					return null;
				}
				if (m_Bailiff == null)
				{
					m_Bailiff = (INatural)RBusinessObjectFactory.Current.GetObject(BailiffID, RObjectStandardTypes.Employee);
				}
				return m_Bailiff;
			}
			set
			{
				m_Bailiff = value;
				// The decimal ID is stored as is; VirtSave casts it to long when sending.
				BailiffID = m_Bailiff != null ? m_Bailiff.ID : 0;
				NotifyPropertyChanged(() => Bailiff);
			}
		}
		#endregion

		#region Типовое ограничение и сумма ареста
		[RSavedProperty("N42DOBR")]
		private long TypicalRestrictID
		{
			get
			{
				CheckLoad();
				return m_TypicalRestrictID;
			}
			set
			{
				m_TypicalRestrictID = value;
				NotifyPropertyChanged(() => TypicalRestrictID);
			}
		}

		/// <summary>
		/// Вид ограничения, которое накладывает арест; не меняется, если уже что-то арестовано
		/// </summary>
		public ITypicalRestriction TypicalRestriction
		{
			get
			{
				if (m_TypicalRestriction == null && TypicalRestrictID != 0)
				{
					m_TypicalRestriction = RBusinessObjectFactory.Current.GetObject<ITypicalRestriction>(TypicalRestrictID);
				}
				return m_TypicalRestriction;
			}
			set
			{
				// A null restriction type maps to ID 0.
				long newID = value != null ? (long)value.ID : 0;
				bool isChanged = TypicalRestrictID != newID;

				// The check runs before any state changes, so the exception leaves the document as
				// it was.
				if (isChanged && IsAnySummaArrested)
				{
					throw new InvalidOperationException("Нельзя менять типовое ограничение, если есть арестованная сумма");
				}

				m_TypicalRestriction = value;
				TypicalRestrictID = newID;

				if (isChanged)
				{
					// Reading Restriction here may create the working restriction, which then
					// takes the new type.
					Restriction.RestrictionType = m_TypicalRestriction;
					NotifyPropertyChanged(() => TypicalRestriction);
				}
			}
		}

		/// <summary>
		/// True as soon as a non-deleted restriction holds a non-zero arrested amount.
		/// </summary>
		public bool IsAnySummaArrested
		{
			get
			{
				// A null amount counts as 0; deleted restrictions are ignored.
				return ObjectRestrictionCollection.Cast<RObjectRestriction>()
					.Any(restriction => !restriction.Deleted && (restriction.TempSum.AmountInMinimalUnit ?? 0) != 0);
			}
		}

		/// <summary>
		/// The first restriction of the document, or a new working one in resident currency.
		/// </summary>
		private RObjectRestriction Restriction
		{
			get
			{
				RObjectRestriction result = m_Restriction;
				if (result == null)
				{
					lock (SyncObject)
					{
						result = m_Restriction;
						if (result == null)
						{
							// Takes the first restriction in collection order, whether or not it
							// is marked deleted.
							foreach (RObjectRestriction restriction in ObjectRestrictionCollection)
							{
								result = restriction;
								break;
							}

							if (result == null)
							{
								// TypicalRestriction may load the type object from
								// TypicalRestrictID at this point.
								result = new RObjectRestriction(true);
								result.Owner = this;
								result.RestrictionType = TypicalRestriction;
								result.ApplicationState = RObjectRestrictionState.Works;
								result.TempSum.Currency = RCurrency.ResidentCurrency;
								result.SourceSum.Currency = RCurrency.ResidentCurrency;
								result.PriorityOrder = 0;
								ObjectRestrictionCollection.Add(result);
							}

							// Assigned through the setter so the SourceSum subscription is made.
							Restriction = result;
						}
					}
				}
				return result;
			}
			set
			{
				// The old sum is unsubscribed first so it stops raising changes into this
				// document.
				if (m_Restriction != null && m_Restriction.SourceSum != null)
				{
					m_Restriction.SourceSum.PropertyChanged -= new PropertyChangedEventHandler(ArrestAmount_PropertyChanged);
				}

				m_Restriction = value;

				if (m_Restriction != null && m_Restriction.SourceSum != null)
				{
					m_Restriction.SourceSum.PropertyChanged += new PropertyChangedEventHandler(ArrestAmount_PropertyChanged);
				}
			}
		}

		private void ArrestAmount_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "Amount")
			{
				// Raising Summa reaches the document's own handler, which invalidates links and
				// views.
				NotifyPropertyChanged(() => Summa);
				NotifyPropertyChanged(() => ArrestAmount);
			}
			else if (e.PropertyName == "Currency")
			{
				// CurrencyID is likewise one of the names that invalidate links and views.
				NotifyPropertyChanged(() => CurrencyID);
			}
		}

		/// <summary>
		/// Требуемая сумма ареста
		/// </summary>
		[RValidateProperty]
		public ISum ArrestAmount
		{
			get
			{
				CheckLoad();
				return Restriction.SourceSum;
			}
		}

		[RSavedProperty("N80SSUM")]
		internal decimal? Summa
		{
			// Null when the arrest amount has no value; VirtSave then sends 0.
			get { return ArrestAmount.AmountInMinimalUnit; }
		}

		[RSavedProperty("B20CURC")]
		internal long CurrencyID
		{
			get { return Convert.ToInt64(Currency.ID); }
		}

		public ICurrency Currency
		{
			get { return ArrestAmount.Currency; }
		}
		#endregion

		#region Загрузка, проверка, сохранение
		protected override void VirtLoad(IRSaveProvider provider)
		{
			RArrestDocumentLoadService service = new RArrestDocumentLoadService(ID);
			using (IRDataReader reader = service.GetDataReader(provider))
			{
				if (reader.Read())
				{
					this.Load((System.Data.IDataRecord)reader);
				}
				else
				{
					// No row means the ID is unknown, and the exception names it.
					throw new RDBNotFoundException("Не найден документ ареста с идентификатором " + ID);
				}
			}
		}

		protected override void VirtLoad(System.Data.IDataRecord reader)
		{
			// Properties are assigned through their setters, so change notifications fire while
			// loading.
			SetID(Convert.ToDecimal(reader["N42DOID"]));
			SetTypeID(Convert.ToInt64(reader["N42OBTP"]));
			ApplicationStateID = Convert.ToInt32(reader["N42SCDE"]);
			Name = Convert.ToString(reader["N42DOCN"]);

			SetStringFlags(Convert.ToString(reader["N42FLAG"]));

			ExecutiveDocumentNumber = Convert.ToString(reader["N42DOCD"]);
			ExecutiveDocumentSourceDepartment = Convert.ToString(reader["N80SDPT"]);

			// N42CLID and N42CLTP are converted directly, unlike the applicant columns, so these
			// columns must hold values.
			DebtorID = Convert.ToInt64(reader["N42CLID"]);
			DebtorTypeID = Convert.ToInt64(reader["N42CLTP"]);
			// A blank column leaves the account list as it was.
			DebtorAccountNumber = Convert.ToString(reader["N80ACCN"]);

			ApplicantID = ToInt64(reader["N42MBID"]);
			ApplicantTypeID = ToInt64(reader["N42MBST"]);

			object value = reader["N42DOBR"];
			// A null restriction type falls back to the default and caches it; a stored ID clears
			// the cache so the getter loads that type.
			if (value == DBNull.Value)
			{
				ITypicalRestriction typicalRestrict = GetDefaultTypeRestriction();
				if (typicalRestrict != null)
				{
					TypicalRestrictID = (long)typicalRestrict.ID;
					m_TypicalRestriction = typicalRestrict;
				}
			}
			else
			{
				TypicalRestrictID = Convert.ToInt64(value);
				m_TypicalRestriction = null;
			}

			value = reader["N80BAID"];
			BailiffID = value == DBNull.Value ? 0 : Convert.ToDecimal(value);
			BailiffDocumentNumber = Convert.ToString(reader["N80BNUM"]);
			BailiffDocumentDate = ToDate(reader["N80BDAT"]);
			ExecutiveDocumentStartDate = ToDate(reader["N42DNRG"]);
			StartDate = ToDate(reader["N42DTST"]);
			ExecutiveDocumentFinishDate = ToDate(reader["N42DTEX"]);

			value = reader["N42FRID"];
			// A null column leaves FileReceiveID as it was.
			if (value != DBNull.Value)
			{
				FileReceiveID = Convert.ToInt64(value);
			}

			Source = (ObjectSource)Convert.ToInt32(reader["N42SOID"]);
			Comment = Convert.ToString(reader["N42COMM"]);

			// Drops the cached restriction and its subscription; the next read picks the first one
			// from the collection again.
			Restriction = null;

			if (IsEditMode)
			{
				this.SavedPropColl.SetDinProp(this);
			}
		}

		private static long ToInt64(object value)
		{
			// DBNull maps to 0 for IDs and to null for dates.
			return value == DBNull.Value ? 0 : Convert.ToInt64(value);
		}

		private static DateTime? ToDate(object value)
		{
			return value == DBNull.Value ? (DateTime?)null : Convert.ToDateTime(value);
		}

		protected override IErrorCollection VirtCheckValue(string propName, object propValue)
		{
			IErrorCollection result = base.VirtCheckValue(propName, propValue);

			if (!Deleted)
			{
				// Property names are compared case-insensitively.
				if (string.Compare(propName, GetPropertyName(() => Debtor), true) == 0)
				{
					if (Debtor == null)
					{
						result.Add(new RError("TEXT", "Не задан должник"));
					}
				}
				else if (string.Compare(propName, GetPropertyName(() => ArrestAmount), true) == 0)
				{
					// Only an arrest takes an amount; a search alone has none.
					if (IsArrest && (ArrestAmount.AmountInMinimalUnit == null || ArrestAmount.AmountInMinimalUnit.Value <= 0))
					{
						result.Add(new RError("TEXT", "Не задана сумма ареста"));
					}
				}
			}

			return result;
		}

		protected override void VirtDelete(IRSaveProvider pConnection)
		{
			RArrestDocumentDeleteService delService = new RArrestDocumentDeleteService(ID);
			delService.Execute(pConnection);
		}

		protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
		{
			IErrorCollection result = base.VirtValidateBeforeSaving(provider);

			// A search takes every account of the debtor, so only an arrest of named accounts
			// checks them.
			if (!IsSearch)
			{
				// Each check may call the database through RArrestCheckDebtorAccountService.
				foreach (RArrestedAccount arrestedAccount in m_DebtorAccountNumbers)
				{
					result.AddRange(arrestedAccount.Validate());
				}
			}

			return result;
		}

		protected override void VirtSave(IRSaveProvider pConnection)
		{
			lock (SyncObject)
			{
				// An unchanged document sends no row and calls SetEvent_ModifyObject instead; link
				// sync and the base save still run.
				if (New || Changed)
				{
					// The update service derives from the insert service, so one variable holds
					// either.
					RArrestDocumentInsertService service = New
						? new RArrestDocumentInsertService(ID)
						: new RArrestDocumentUpdateService(ID);

					service.Name = Name;
					service.Flags = StringFlags;
					service.TypeID = TypeID;
					service.State = ApplicationStateID;
					service.StartDate = StartDate;
					service.ExecutiveDocumentNumber = ExecutiveDocumentNumber;
					service.ExecutiveDocumentStartDate = ExecutiveDocumentStartDate;
					service.ExecutiveDocumentFinishDate = ExecutiveDocumentFinishDate;
					service.ExecutiveDocumentSourceDepartment = ExecutiveDocumentSourceDepartment;
					service.ApplicantID = ApplicantID;
					service.ApplicantTypeID = ApplicantTypeID;
					service.Comment = Comment;
					service.Dummy = 0;
					service.Summa = Summa ?? 0;
					service.MinCollectSumma = 0;
					service.CurrencyID = CurrencyID;
					service.DebtorAccount = DebtorAccountNumber;
					service.DebtorID = DebtorID;
					service.DebtorTypeID = DebtorTypeID;
					service.TypicalRestrictID = TypicalRestrictID;
					service.BailiffDocumentNumber = BailiffDocumentNumber;
					service.BailiffDocumentDate = BailiffDocumentDate;
					// The cast to long drops any fractional part of the decimal ID.
					service.BailiffID = IsBailiffPresent ? (long)BailiffID : 0;

					service.Execute(pConnection);

					if (New)
					{
						// The new ID is set before links and base save run, so they see it.
						SetID(service.ArrestID);
					}
				}
				else
				{
					SetEvent_ModifyObject(pConnection, this);
				}

				// A new restriction gets the script state's ODDT as its begin date here, not the
				// environment's date.
				MakeAutoRestrictions(pConnection, pConnection.ScriptState.ODDT);

				// The base save runs after link sync, so restrictions are saved with their current
				// account links.
				base.VirtSave(pConnection);
			}
		}
		#endregion

		/// <summary>
		/// The debtor accounts a document names (an arrest or a collect document). Changing an
		/// account's number tells the document, which then rebuilds its account links.
		/// </summary>
		public class RArrestedAccountCollection : ObservableCollection<RArrestedAccount>
		{
			private readonly Action m_RaiseChanged;
			private readonly Func<IObject> m_GetDebtor;

			internal RArrestedAccountCollection(RArrestDocument owner)
			{
				// Delegates let the same collection type serve an arrest document or a collect
				// document.
				m_RaiseChanged = owner.RaiseDebtorAccountPropertyChanged;
				m_GetDebtor = () => owner.Debtor;
			}

			internal RArrestedAccountCollection(RCollectDocument owner)
			{
				m_RaiseChanged = owner.RaiseDebtorAccountPropertyChanged;
				m_GetDebtor = () => owner.Debtor;
			}

			internal void RaiseChanged()
			{
				m_RaiseChanged();
			}

			internal IObject Debtor
			{
				get { return m_GetDebtor(); }
			}
		}

		/// <summary>
		/// One debtor account named by its number.
		/// </summary>
		public class RArrestedAccount : ObservableObject
		{
			private readonly RArrestedAccountCollection m_Collection;
			private string m_AccountNumber;

			internal RArrestedAccount(string accountNumber, RArrestedAccountCollection collection)
			{
				m_AccountNumber = accountNumber;
				m_Collection = collection;
			}

			/// <summary>
			/// Номер счета должника
			/// </summary>
			public string AccountNumber
			{
				get { return m_AccountNumber; }
				set
				{
					// Assigning an equal number raises nothing and does not disturb the document's
					// links.
					if (m_AccountNumber != value)
					{
						m_AccountNumber = value;
						RaisePropertyChanged(() => AccountNumber);
						m_Collection.RaiseChanged();
					}
				}
			}

			/// <summary>
			/// An account needs a number; with a debtor chosen, the number is checked against the
			/// debtor's accounts.
			/// </summary>
			public IErrorCollection Validate()
			{
				RErrorCollection result = new RErrorCollection();

				if (string.IsNullOrWhiteSpace(AccountNumber))
				{
					result.Add(new RError("TEXT", "Не задан счет должника"));
					// A blank number returns at once, without a database check.
					return result;
				}

				IObject debtor = m_Collection.Debtor;
				if (debtor != null)
				{
					RArrestCheckDebtorAccountService service = new RArrestCheckDebtorAccountService((long)debtor.ID, debtor.TypeID, AccountNumber);
					service.Execute();
					// A non-blank Errors string from the service becomes the error collection,
					// with its parameters.
					if (!string.IsNullOrWhiteSpace(service.Errors))
					{
						result.AddRange(new RErrorCollection(service.Errors, service.ErrorParameters));
					}
				}

				return result;
			}

			public override string ToString()
			{
				return AccountNumber;
			}
		}

		/// <summary>
		/// An account under a document's restriction: its amount available to arrest, read from the
		/// database once, in the account's currency and as an equivalent in the restriction's
		/// currency.
		/// </summary>
		public class AccountInArrest : ObservableObject
		{
			private readonly IObjectLink m_AccountToRestrictionLink;
			private readonly long m_ExchangeRateGroupID;
			private readonly DateTime m_OperDate;
			private ISum m_AvailableSumma;
			private ISum m_AvailableSummaEqv;

			internal AccountInArrest(IObjectLink accountToRestrictionLink, RObjectRestriction restriction, IAccount account, bool isCanEdit, long exchangeRateGroupID, DateTime operDate)
			{
				m_AccountToRestrictionLink = accountToRestrictionLink;
				Restriction = restriction;
				Account = account;
				IsCanEdit = isCanEdit;
				m_ExchangeRateGroupID = exchangeRateGroupID;
				m_OperDate = operDate;

				// Subscribed to both the restriction and its SourceSum; Detach must be called to
				// release both handlers.
				Restriction.PropertyChanged += Restriction_PropertyChanged;
				Restriction.SourceSum.PropertyChanged += Restriction_PropertyChanged;
			}

			/// <summary>
			/// A change of the restriction's amount or priority changes what the account can give.
			/// </summary>
			private void Restriction_PropertyChanged(object sender, PropertyChangedEventArgs e)
			{
				if (e.PropertyName == "PriorityOrder" || e.PropertyName == "Amount" || e.PropertyName == "Currency")
				{
					// Clearing both caches makes the next read query and convert again.
					m_AvailableSumma = null;
					m_AvailableSummaEqv = null;
					RaisePropertyChanged(() => AccountAvailableToArrestSumma);
					RaisePropertyChanged(() => AccountAvailableToArrestSummaEqv);
				}
			}

			public void Detach()
			{
				Restriction.PropertyChanged -= Restriction_PropertyChanged;
				Restriction.SourceSum.PropertyChanged -= Restriction_PropertyChanged;
			}

			internal RObjectRestriction Restriction { get; private set; }

			/// <summary>
			/// Счет, на который наложен арест
			/// </summary>
			public IAccount Account { get; private set; }

			/// <summary>
			/// Договор, к которому относится счет
			/// </summary>
			public IObject Agree
			{
				get { return Account.Owner; }
			}

			public bool IsCanEdit { get; private set; }

			/// <summary>
			/// Связь счета с ограничением удалена
			/// </summary>
			public bool IsDeleted
			{
				get { return m_AccountToRestrictionLink.Deleted; }
			}

			/// <summary>
			/// Доступная для ареста сумма в валюте счета
			/// </summary>
			public ISum AccountAvailableToArrestSumma
			{
				get
				{
					if (m_AvailableSumma == null)
					{
						// Reads the amount for this restriction, account, priority and operating
						// date once; the result is in the account's currency.
						RGetAccountAvailableSummaService service = new RGetAccountAvailableSummaService((long)Restriction.ID, (long)Account.ID, Restriction.PriorityOrder, m_OperDate, m_ExchangeRateGroupID, CurrencyExchangeDirection.DirectExchange);
						service.Execute();
						m_AvailableSumma = new RSum(Account.Currency, service.Result);
					}
					return m_AvailableSumma;
				}
			}

			/// <summary>
			/// Доступная для ареста сумма в валюте ограничения; negative amounts count as 0 and a
			/// failed conversion gives 0.
			/// </summary>
			public ISum AccountAvailableToArrestSummaEqv
			{
				get
				{
					if (m_AvailableSummaEqv == null)
					{
						ISum available = AccountAvailableToArrestSumma;
						ICurrency currency = Restriction.SourceSum.Currency;
						decimal amount = available.AmountInMinimalUnit ?? 0;

						// No conversion runs for a zero amount or when the currencies already
						// match; otherwise the amount is converted at the operating date.
						if (amount != 0 && !currency.Equals(available.Currency))
						{
							CurrencyConverter converter = new CurrencyConverter(available, currency, m_OperDate, m_ExchangeRateGroupID, CurrencyExchangeDirection.DirectExchange);
							converter.Execute();
							amount = converter.DestinationSum.AmountInMinimalUnit ?? 0;
						}

						// Example: a converted amount of -50 is stored as 0; a failed conversion
						// whose result has no value also gives 0.
						m_AvailableSummaEqv = new RSum(currency, Math.Max(amount, 0));
					}
					return m_AvailableSummaEqv;
				}
			}
		}
	}
}
