/*
 * Models a collection document against a debtor's accounts: it loads and saves its header row
 * through database services, keeps debtor, applicant, bailiff and bank identifiers, and resolves
 * the objects behind them lazily through the business object factory. The required and collected
 * sums live on one object restriction, which the Restriction property picks or creates and which
 * holds the links to debtor accounts. A change to Summa, CurrencyID or DebtorAccountNumber only
 * marks the restrictions invalid and drops the cached accounts-in-arrest list. The next read of
 * that list, or the next save, runs MakeAutoRestrictions to relink the restriction to the debtor
 * accounts whose numbers were entered. Lazy caches are built under SyncObject with double-checked
 * reads. AccountCollectingInfo carries per-account collecting amounts, and GetCollectingInfoXML
 * serializes them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Client;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Document.Internal.Service;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Financial.Calc;
using QUARATOR.FinancialMonitoring;
using QUARATOR.Business.Money;
using QUARATOR.Business.PaymentTemplate;
using QUARATOR.Business.TypeManager;
using QUARATOR.BusinessFactory;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Business.Settings;
using QUARATOR.Business.DocumentLink.Internal;
using QUARATOR.Business.DocumentLink;
using QUARATOR.Common;
using QUARATOR.Unity.Core;

namespace QUARATOR.Business.Document
{
	[RSavedClassPropertyAttribute("N42DOCN", "Name")]
	public class RCollectDocument : RBusinessObject<CollectState>, ICollectDocument
	{
		/// <summary>
		/// These bits live in m_Flags. They are persisted not as a number but as the character
		/// string built by GetStringFlags, where positions 3, 4 and 5 carry these three bits.
		/// </summary>
		[Flags]
		enum RCollectFlags : uint
		{
			NoBits = 0x00000000,
			BailiffPresent = 0x00000008, // Присутствует пристав-исполнитель ( 1 - да, 0 - нет )
			CollectOnlyFullSumma = 0x00000010, // Взыскивают только полную сумму
			AutoCollecting = 0x00000020, // Продолжают автоматическое взыскание
		}

		/// <summary>
		/// Read through the Flags property, which calls CheckLoad first, so the bits always reflect
		/// the loaded record.
		/// </summary>
		private RCollectFlags m_Flags = 0;
		private string m_Comment;
		private long m_DebtorID;
		private long m_DebtorTypeID;
		/// <summary>
		/// Created in Initialize. The DebtorAccountNumber setter and AddAccount use it without a
		/// null check, so they rely on Initialize having run.
		/// </summary>
		private RArrestDocument.RArrestedAccountCollection m_DebtorAccountNumbers;
		private DateTime? m_ExecutiveDocumentStartDate;
		private DateTime? m_ExecutiveDocumentFinishDate;
		private string m_ExecutiveDocumentNumber;
		private string m_ExecutiveDocumentSourceDepartment;
		private DateTime? m_StartDate;
		private IOSPEntry m_BailiffDepartment;

		/// <summary>
		/// Negative cache for the payment template. Once a lookup finds no template it is set to
		/// false and GetPaymentTemplate stops querying, until ResetPaymentTemplate sets it back to
		/// true.
		/// </summary>
		private bool m_IsTemplateIsPresent;
		private RSum m_MinCollectingAmount;
		private long m_ApplicantID;
		private long m_ApplicantTypeID;
		private long m_ApplicantBankID;
		private string m_ApplicantAccountNumber;
		private long m_TypicalRestrictID;
		private string m_BailiffDocumentNumber;
		private DateTime? m_BailiffDocumentDate;
		private decimal m_BailiffID;
		private IBank m_ApplicantBank;
		private INatural m_Bailiff;
		private IObject m_Applicant;
		private IObject m_Debtor;
		private ITypicalRestriction m_TypicalRestriction;
		/// <summary>
		/// Cached restriction holding the required and collected sums. It is assigned only through
		/// the Restriction setter, which moves the source-sum change handler along with it.
		/// </summary>
		private RObjectRestriction m_Restriction;
		private long? m_FileReceiveID;
		private ObjectSource m_Source;
		private IRetailPaymentTemplate m_PaymentTemplate;
		/// <summary>
		/// Cache of the accounts-in-arrest list; null means the list must be rebuilt by
		/// GetAccountsInArrest on the next read.
		/// </summary>
		private List<RArrestDocument.AccountInArrest> m_AccountInArrests;
		/// <summary>
		/// This field and m_OperDate are passed into every AccountInArrest entry. Only the
		/// four-argument constructor sets them; the parameterless one leaves 0 and
		/// DateTime.MinValue.
		/// </summary>
		private long m_ExchangeRateGroupID;
		private DateTime m_OperDate;
		/// <summary>
		/// Set by ResetRestrictions and DeleteLinksAndRestrictions, and cleared only at the end of
		/// MakeAutoRestrictions after the account links are rebuilt.
		/// </summary>
		private bool m_bIsRestrictionsInvalid;

		#region Конструкторы
		/// <summary>
		/// Конструктор самодостаточен - все необходимые шаги по инициализации проводятся в нем
		/// </summary>
		public RCollectDocument()
			: base( ObjectUsingMode.Edit )
		{
		}

		/// <summary>
		/// Конструктор самодостаточен - все необходимые шаги по инициализации проводятся в нем
		/// </summary>
		/// <param name="id">id</param>
		/// <param name="usingMode">usingMode</param>
		public RCollectDocument( decimal id, ObjectUsingMode usingMode, long exchangeRateGroupID, DateTime operDate )
			: base( id, usingMode )
		{
			m_ExchangeRateGroupID = exchangeRateGroupID;
			m_OperDate = operDate;
		}
		#endregion

		#region Методы доступа к данным
		/// <summary>
		/// Runs the id service once per call and returns its DocumentID; nothing is cached, so two
		/// calls execute the service twice.
		/// </summary>
		internal static long GetNextDocumentID()
		{
			long result = 0;

			RGetNextDocumentIDService service = new RGetNextDocumentIDService();
			service.Execute();

			result = service.DocumentID;

			return result;
		}

		/// <summary>
		/// Looks up the standard agreement typical link on every access; the result is not cached.
		/// </summary>
		private static ITypicalLink AgreeTypicalLink
		{
			get
			{
				// ReSharper disable once InconsistentNaming
				ITypicalLink result = RTypicalLink.GetTypicalLink(StandardTypicalLink.ArrestedAccountAgreementLink);

				return result;
			}
		}

		#endregion

		#region Реализация методов RBusinessObject<CollectState>
		/// <summary>
		/// Order matters here: the base initialization runs first, then the type id, the empty
		/// minimum sum, the default typical restriction id and the account collection, and the
		/// change handler is attached last.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			SetTypeID( RObjectStandardTypes.CollectArrestedDocument );

			// Starts without a currency. VirtLoad replaces it with a sum in resident currency.
			MinCollectingAmount = new RSum();

			ITypicalRestriction typicalRestrict = GetDefaultTypeRestriction();

			if( typicalRestrict != null )
			{
				// Only the id is stored. The TypicalRestriction getter resolves the object from
				// this id on first use.
				m_TypicalRestrictID = Convert.ToInt64( typicalRestrict.ID );
			}

			// Assumes a template may exist, so the first PaymentTemplate read performs a real
			// lookup.
			m_IsTemplateIsPresent = true;

			m_DebtorAccountNumbers = new RArrestDocument.RArrestedAccountCollection( this );

			PropertyChanged += new PropertyChangedEventHandler( RArrestDocument_PropertyChanged );
		}

		/// <summary>
		/// Takes active restrictions of the collecting category and prefers the first non-standard
		/// one, falling back to the first standard one, else null. Example: with standard A and
		/// custom B in that order, B is returned. The filtered sequence is lazy, so the second loop
		/// evaluates the filter against the preferences again.
		/// </summary>
		private ITypicalRestriction GetDefaultTypeRestriction()
		{
			ITypicalRestriction result = null;
			// В первую очередь ищем пользовательский тип
			IEnumerable<ITypicalRestriction> typicalRestrictionEnumerable =
				REnvironment.Current.SystemPreferences.TypicalRestrictionCollection.Where( restriction => restriction.LimitCategory == TypicalRestricitonCategory.TypicalRestrictionForCollecting &&
																																																				  restriction.State == TypicalRestrictionState.Active );

			if( typicalRestrictionEnumerable != null )
			{
				foreach( ITypicalRestriction typicalRestriction in typicalRestrictionEnumerable )
				{
					if( !typicalRestriction.IsStandard )
					{
						result = typicalRestriction;
						break;
					}
				}

				if( result == null )
				{
					foreach( ITypicalRestriction typicalRestriction in typicalRestrictionEnumerable )
					{
						if( typicalRestriction.IsStandard )
						{
							result = typicalRestriction;
							break;
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// The names are compared exactly and case-sensitively. Summa is notified by
		/// ArrestAmount_PropertyChanged when the required sum's Amount changes, which is how an
		/// edit to CollectAmount can reach this check.
		/// </summary>
		private void RArrestDocument_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			bool mustRecalculateRestrictions = false;

			if( e.PropertyName == "Summa" || e.PropertyName=="CurrencyID" || e.PropertyName == "DebtorAccountNumber" )
			{
				mustRecalculateRestrictions = true;
			}

			if( mustRecalculateRestrictions )
			{
				DeleteLinksAndRestrictionsAndResetAccountsInArrest();
			}
		}

		/// <summary>
		/// Detaches every cached entry from the restriction's events before dropping the cache, so
		/// discarded entries stop reacting to restriction changes. The loop runs over a snapshot
		/// copy of the list, not the cached list itself.
		/// </summary>
		private void ResetAccountsInArrest()
		{
			if( m_AccountInArrests != null )
			{
				List<RArrestDocument.AccountInArrest> existingAccountInArrests = new List<RArrestDocument.AccountInArrest>( m_AccountInArrests );

				foreach( RArrestDocument.AccountInArrest accountInArrest in existingAccountInArrests )
				{
					accountInArrest.Detach();
				}
			}
			// Both notifications follow because AccountsInArrest and AvailableToCollectAmount are
			// both computed from this cache.
			m_AccountInArrests = null;

			RaisePropertyChanged( () => AccountsInArrest );
			RaisePropertyChanged( () => AvailableToCollectAmount );
		}

		/// <summary>
		/// Forces a relink on the next read or save regardless of the debtor or the document's
		/// source. DeleteLinksAndRestrictions, by contrast, applies conditions before setting the
		/// flag.
		/// </summary>
		internal void ResetRestrictions()
		{
			m_bIsRestrictionsInvalid = true;
			ResetAccountsInArrest();
		}
		
		internal void ResetRestrictionsAmount()
		{
			if( !m_bIsRestrictionsInvalid )
			{
				IList<RArrestDocument.AccountInArrest> result = m_AccountInArrests;
			}
		}

		/// <summary>
		/// Setting the flag and dropping the cache happen under the same lock that
		/// GetAccountsInArrest builds under, so a build cannot run in between the two steps.
		/// </summary>
		private void DeleteLinksAndRestrictionsAndResetAccountsInArrest()
		{
			lock( SyncObject )
			{
				DeleteLinksAndRestrictions();
				ResetAccountsInArrest();
			}
		}

		/// <summary>
		/// Rents a provider from the pool only when relinking is actually needed, uses the
		/// environment's operation date, and disposes the provider afterwards.
		/// </summary>
		private void MakeAutoRestrictions()
		{
			if( m_bIsRestrictionsInvalid )
				using( IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider() )
					MakeAutoRestrictions( provider, REnvironment.Current.OperDate );
		}

		/// <summary>
		/// Rebuilds the account links of the single restriction returned by Restriction. It matches
		/// the entered account numbers against the debtor's accounts loaded from the database,
		/// keeps or adds links for the matches and leaves every other account link marked deleted.
		/// </summary>
		private void MakeAutoRestrictions( IRSaveProvider provider, DateTime operDate )
		{
			if( m_bIsRestrictionsInvalid )
			{
				// The getter may create and register a new restriction if the document has none
				// yet.
				RObjectRestriction restriction = Restriction;

				// The begin date is set only on a restriction that has not been saved, so an
				// existing restriction keeps its original date.
				if( restriction.New )
				{
					restriction.BeginDate = operDate;
				}

				List<string> accountNumbers = new List<string>();
				List<long> accountCodes = new List<long>();

				// Null numbers are skipped here. Empty strings are kept, but an empty match is
				// discarded by the IsNullOrEmpty check below, so blank entries added by AddAccount
				// never produce a link.
				foreach( RArrestDocument.RArrestedAccount sourceAccount in DebtorAccountNumbers )
				{
					if( sourceAccount.AccountNumber != null )
					{
						accountNumbers.Add( sourceAccount.AccountNumber );
					}
				}

				RArrestDocumentLoadDebtorAccountsService service = new RArrestDocumentLoadDebtorAccountsService( DebtorID, DebtorTypeID );

				using( IRDataReader reader = service.GetDataReader( provider ) )
				{
					while( reader.Read() )
					{
						string accountNumber = Convert.ToString( reader[ "N67ACCN" ] );
						if( accountNumber != null )
						{
							// Matching is an exact, case-sensitive Equals, unlike the
							// case-insensitive de-duplication in the DebtorAccountNumber getter.
							// Example: entered "ABC" and loaded "ABC" adds that row's account
							// code; "abc" would not match.
							string number = accountNumbers.FirstOrDefault( accNumber => accNumber.Equals( accountNumber ) );
		
							if( !string.IsNullOrEmpty( number ) )
							{
								long accountCode = Convert.ToInt64( reader["N67ACNC"] );
								accountCodes.Add( accountCode );
							}  
						}
					}
				}

				// Every account link is marked deleted first, and the loop below revives the ones
				// that still match. Accounts removed from the entered list therefore end up
				// deleted without a separate removal pass.
				foreach( IObjectLink gObj in restriction.ObjectLinkCollection )
				{
					if( gObj.Member is IAccount )
					{
						gObj.Deleted = true;
					}
				}

				foreach( long accountCode in accountCodes )
				{
					IAccount clientAccount = RAccount.GetAccount( (decimal)accountCode );

					if( clientAccount != null )
					{
						IObjectLink accountLink = null;

						foreach( IObjectLink gObj in restriction.ObjectLinkCollection )
						{
							// The loop does not break, so if several links point to the same
							// account, all of them are revived.
							if( gObj.Member is IAccount && gObj.Member.Equals( clientAccount ) )
							{
								accountLink = gObj;
								accountLink.Deleted = false;
							}
						}

						// A matched account with no existing link gets a new one through
						// AddAccount on the restriction.
						if( accountLink == null )
						{
							restriction.AddAccount( clientAccount );
						}
					}
				}

				// The restriction itself is revived even if no account matched; in that case all
				// of its account links stay deleted.
				restriction.Deleted = false;

				m_bIsRestrictionsInvalid = false;
			}
		}

		/// <summary>
		/// Double-checked build: an unlocked read first, then a second read under SyncObject, so
		/// that only one thread builds the list.
		/// </summary>
		private List<RArrestDocument.AccountInArrest> GetAccountsInArrest()
		{
			List<RArrestDocument.AccountInArrest> result = m_AccountInArrests;

			if( result == null )
			{
				lock( SyncObject )
				{
					result = m_AccountInArrests;

					if( result == null )
					{
						result = new List<RArrestDocument.AccountInArrest>();
						// Relinking runs first so that the list reflects the current account
						// numbers. The list then includes non-deleted account links from every
						// non-deleted restriction, not only the one MakeAutoRestrictions touched.
						MakeAutoRestrictions();
						RObjectRestrictionCollection restrictions = ObjectRestrictionCollection;

						foreach( RObjectRestriction restriction in restrictions )
						{
							if( !restriction.Deleted )
							{
								foreach( IObjectLink gObj in restriction.ObjectLinkCollection )
								{
									IAccount account = gObj.Member as IAccount;
									if( !gObj.Deleted && account != null )
									{
										bool isAccountInArrestRestriction = true;

										RArrestDocument.AccountInArrest accountInArrest;

										if( isAccountInArrestRestriction )
										{
											accountInArrest = new RArrestDocument.AccountInArrest( gObj, restriction, account, false, m_ExchangeRateGroupID, m_OperDate );
											result.Add( accountInArrest );
										}
									}
								}
							}
						}
						// The cache is published only after the list is complete, so an unlocked
						// reader sees either null or the full list.
						m_AccountInArrests = result;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Returns the cached list itself, not a copy, and a read may trigger relinking.
		/// </summary>
		public ICollection AccountsInArrest
		{
			get
			{
				ICollection result = this.GetAccountsInArrest();

				return result;
			}
		}

		/// <summary>
		/// Adds up each entry's available equivalent in minimal units and tags the total with the
		/// required sum's currency. Example: entries with 1500 and 2500 give 4000; an empty list
		/// gives 0.
		/// </summary>
		private ISum GetAvailableToCollectAmount( IList<RArrestDocument.AccountInArrest> accountsInArrest )
		{
			RSum result = new RSum( CollectAmount.Currency, 0 );

			foreach( var accountInArrest in accountsInArrest )
			{
				result.AmountInMinimalUnit += accountInArrest.AccountAvailableToArrestSummaEqv.AmountInMinimalUnit;
			}

			return result;
		}

		public ISum AvailableToCollectAmount
		{
			get
			{
				// Copies the cached list before summing it.
				List<RArrestDocument.AccountInArrest> accountsInArrest =
					new List<RArrestDocument.AccountInArrest>( GetAccountsInArrest() );

				ISum result = GetAvailableToCollectAmount( accountsInArrest );

				return result;
			}
		}

		/// <summary>
		/// Unlike GetAccountsInArrest, this runs no relinking and uses no cache. Each
		/// AccountCollectingInfo it builds executes the available-sum service on the given provider
		/// and subscribes to this document's PropertyChanged.
		/// </summary>
		internal IList<AccountCollectingInfo> GetCollectingInfoList( IRSaveProvider provider, DateTime operDate, long exchangeRateGroupID )
		{
			IList<AccountCollectingInfo> result = new List<AccountCollectingInfo>();

			RObjectRestrictionCollection restrictions = ObjectRestrictionCollection;

			foreach( RObjectRestriction restriction in restrictions )
			{
				if( !restriction.Deleted )
				{
					foreach( IObjectLink gObj in restriction.ObjectLinkCollection )
					{
						IAccount account = gObj.Member as IAccount;
						if( !gObj.Deleted && account != null )
						{
							AccountCollectingInfo accountInfo = new AccountCollectingInfo( this, gObj, restriction, account, operDate, provider, exchangeRateGroupID );
							result.Add( accountInfo );
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Produces a root element holding a CollectingInfo element with one Account element per
		/// entry. Each Account has an ID and a Summa attribute, both written as whole numbers.
		/// Example: &lt;root&gt;&lt;CollectingInfo&gt;&lt;Account ID="5"
		/// Summa="12000"/&gt;&lt;/CollectingInfo&gt;&lt;/root&gt;.
		/// </summary>
		internal string GetCollectingInfoXML( ICollection<AccountCollectingInfo> collectInfoCollection )
		{
			string result = null;

			XmlDocument xmlCollectingInfoDoc = new XmlDocument();
			XmlElement root = xmlCollectingInfoDoc.CreateElement( "root" );
			xmlCollectingInfoDoc.AppendChild( root );

			XmlNamespaceManager mngr = new XmlNamespaceManager( xmlCollectingInfoDoc.NameTable );
			XmlElement xmlRoot = xmlCollectingInfoDoc.DocumentElement;
			
			root = xmlCollectingInfoDoc.CreateElement( "CollectingInfo" );
			xmlRoot.AppendChild( root );

			foreach( AccountCollectingInfo accInfo in collectInfoCollection )
      {
				XmlElement xmlAccount = xmlCollectingInfoDoc.CreateElement( "Account" );

				XmlAttribute attribute = xmlCollectingInfoDoc.CreateAttribute( "ID" );
				attribute.Value = Convert.ToInt64( accInfo.Account.ID ).ToString();
				xmlAccount.Attributes.Append( attribute );
				
				attribute = xmlCollectingInfoDoc.CreateAttribute( "Summa" );
				// The equivalent amount in the document's currency is written, not the amount
				// converted to the account's currency. Convert.ToInt64 rounds any fractional
				// minimal units to the nearest integer.
				attribute.Value = Convert.ToInt64( accInfo.CollectSummaEqv.AmountInMinimalUnit ).ToString();
				xmlAccount.Attributes.Append( attribute );
				
				root.AppendChild( xmlAccount );
			}

			using( StringWriter sw = new StringWriter() )
			{
				xmlCollectingInfoDoc.Save( sw );
				result = sw.ToString();
			}

			return result;
		}

		/// <summary>
		/// Returns the selector of the first typical-restriction member whose type equals this
		/// document's TypeID. It returns null when there is no typical restriction or no member
		/// matches.
		/// </summary>
		internal ITypicalRestrictObjectSelector GetObjectSelector()
		{
			ITypicalRestrictObjectSelector result = null;

			ITypicalRestriction typicalRestriction = TypicalRestriction;

			if( typicalRestriction != null )
			{
				foreach( ITypicalRestrictMember member in typicalRestriction.Members )
				{
					if( member.MemberTypeID == TypeID )
					{
						result = member.TypicalRestrictObjectSelector;
						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Reports one error for each of the four required columns that is missing from the reader.
		/// Names are compared case-insensitively, and extra columns are ignored.
		/// </summary>
		private IErrorCollection ValidateDataReader( System.Data.IDataReader reader )
		{
			RErrorCollection result = new RErrorCollection();

			Dictionary<string, bool> columns = new Dictionary<string, bool>( StringComparer.InvariantCultureIgnoreCase );
			columns[ "AGID" ] = false;
			columns[ "MBST" ] = false;
			columns[ "ACNC" ] = false;
			columns[ "Partial" ] = false;

			for( int i = 0; i < reader.FieldCount; i++ )
			{
				string columnName = reader.GetName( i );

				if( columns.ContainsKey( columnName ) )
				{
					columns[ columnName ] = true;
				}
			}

			foreach( KeyValuePair<string, bool> column in columns )
			{
				if( !column.Value )
				{
					result.Add( new RError( RError.TEXT, string.Format( "Набор данных не содержит колонку '{0}'", column.Key ) ) );
				}
			}

			return result;
		}
		#endregion Реализация методов RBusinessObject<CollectState>


		#region Методы свойства Debtor, и его поля
		[RSavedProperty( "N42FLAG", "StringFlags" )]
		private string StringFlags
		{
			get
			{
				string result = GetStringFlags();

				return result;
			}
		}

		/// <summary>
		/// Always six characters: three fixed characters, then the bailiff, full-sum-only and
		/// auto-collecting bits. Example: bailiff present and auto collecting on, full-sum-only
		/// off, gives "001101".
		/// </summary>
		private String GetStringFlags()
		{
			StringBuilder resultBuilder = new StringBuilder();

			// Порядковый номер битовой последовательности
			resultBuilder.Append( '0' );
			// Подтип документа
			resultBuilder.Append( '0' );
			// Признак бланковости
			resultBuilder.Append( '1' );

			// Присутствует пристав-исполнитель ( 1 - да, 0 - нет )
			resultBuilder.Append( IsBailiffPresent ? '1' : '0' );

			// Взыскивать полностью только
			resultBuilder.Append( IsCollectOnlyFullSumma ? '1' : '0' );

			// Продолжать автоматическое взыскание
			resultBuilder.Append( IsAutoCollecting ? '1' : '0' );

			string result = resultBuilder.ToString();

			return result;
		}
    
		/// <summary>
		/// Reads only positions 3 to 5; a shorter string turns the missing flags off. Example:
		/// "0011" sets the bailiff flag and clears the other two. A null or empty string leaves all
		/// flags as they are.
		/// </summary>
		private void SetStringFlags( String flags )
		{
			if( !String.IsNullOrEmpty( flags ) )
			{
				// Присутствует пристав-исполнитель ( 1 - да, 0 - нет )
				IsBailiffPresent = flags.Length > 3 && flags[ 3 ] == '1';
				// Взыскивать только полную сумму
				IsCollectOnlyFullSumma = flags.Length > 4 && flags[ 4 ] == '1';
				//продолжать автоматическое взыскание
				IsAutoCollecting = flags.Length > 5 && flags[ 5 ] == '1';
			}
    }

		/// <summary>
		/// Признак того, что присутствует пристав-исполнитель
		/// </summary>
		public bool IsBailiffPresent
		{
			get
			{
				bool result = BitUtility.BitGet( Flags, RCollectFlags.BailiffPresent );

				return result;
			}

			// Bailiff, BailiffDocumentDate and BailiffDocumentNumber return null while this flag
			// is off, so their notifications are raised here as well.
			set
			{
				Flags = BitUtility.SetFlag( Flags, RCollectFlags.BailiffPresent, value );

				NotifyPropertyChanged( () => IsBailiffPresent );
				NotifyPropertyChanged( () => Bailiff );
				NotifyPropertyChanged( () => BailiffDocumentDate );
				NotifyPropertyChanged( () => BailiffDocumentNumber );
			}
		}

		/// <summary>
		/// Признак того, что взыскиваем только полностью и не меньше минимальной суммы
		/// </summary>
		public bool IsCollectOnlyFullSumma
		{
			get
			{
				bool result = BitUtility.BitGet( Flags, RCollectFlags.CollectOnlyFullSumma );

				return result;
			}

			set
			{
				Flags = BitUtility.SetFlag( Flags, RCollectFlags.CollectOnlyFullSumma, value );
				NotifyPropertyChanged( () => IsCollectOnlyFullSumma );
			}
		}

		/// <summary>
		/// Признак того, что симулируется автоматическое взыскание
		/// </summary>
		public bool IsAutoCollecting
		{
			get
			{
				bool result = BitUtility.BitGet( Flags, RCollectFlags.AutoCollecting );

				return result;
			}

			set
			{
				Flags = BitUtility.SetFlag( Flags, RCollectFlags.AutoCollecting, value );
				NotifyPropertyChanged( () => IsAutoCollecting );
			}
		}

		/// <summary>
		/// The setter raises no notification; the public flag properties raise it after calling
		/// this setter.
		/// </summary>
		private RCollectFlags Flags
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
		/// Идентификатор клиента должника
		/// </summary>
		[RSavedProperty( "N42CLID" )]
		public long DebtorID
		{
			get
			{
				CheckLoad();
				return m_DebtorID;
			}

			// Set only through the Debtor setter or VirtLoad.
			private set
			{
				m_DebtorID = value;
				NotifyPropertyChanged( () => DebtorID );
			}
		}

		/// <summary>
		/// Идентификатор его типа
		/// </summary>
		[RSavedProperty( "N42CLTP" )]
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
				NotifyPropertyChanged( () => DebtorTypeID );
			}
		}

		/// <summary>
		/// Номер счета должника, по которому принимается ограничение для взыскания
		/// </summary>
		[RSavedProperty( "N80ACCN" )]
		internal string DebtorAccountNumber
		{
			// Joins the distinct non-blank numbers with commas, removing duplicates
			// case-insensitively. HashSet does not promise insertion order. Example: "A1", "a1",
			// "", "B2" give "A1,B2".
			get
			{
				CheckLoad();

				StringBuilder resultBuilder = new StringBuilder( 100 );
				
				RArrestDocument.RArrestedAccountCollection debtorAccountNumbers = m_DebtorAccountNumbers;

				if( debtorAccountNumbers != null )
				{
					HashSet<string> debtorAccountNumberHash = new HashSet<string>( StringComparer.InvariantCultureIgnoreCase );
					
					foreach( RArrestDocument.RArrestedAccount accountNumber in debtorAccountNumbers )
						if( !string.IsNullOrWhiteSpace( accountNumber.AccountNumber ) )
							debtorAccountNumberHash.Add( accountNumber.AccountNumber );

					foreach( string number in debtorAccountNumberHash )
					{
						if( resultBuilder.Length > 0 )
						{
							resultBuilder.Append( ',' );
						}
						resultBuilder.Append( number );
					}

				}
				
				string result = resultBuilder.ToString();

				return result;
			}

			// Blank input leaves the collection untouched. Any other input replaces the whole
			// collection with one entry per comma-separated piece, untrimmed and including empty
			// pieces: "X,,Y" gives three entries. The setter raises no notification.
			set
			{
				string source = value;
				if( !string.IsNullOrWhiteSpace(source))
				{
					RArrestDocument.RArrestedAccountCollection target = m_DebtorAccountNumbers;
					target.Clear();
					string[] accountNumbers = source.Split( ',' );
					for( int i = 0; i < accountNumbers.Length; i++ )
					{
						target.Add( new RArrestDocument.RArrestedAccount( accountNumbers[ i ], target ) );
					}
				}
			}
		}

		/// <summary>
		/// Returns the live collection after loading, so callers that change it affect this
		/// document directly.
		/// </summary>
		public ICollection DebtorAccountNumbers
		{
			get
			{
				CheckLoad();
				ICollection result = m_DebtorAccountNumbers;

				return result;
			}
		}

		/// <summary> Требование № (судебного акта, исполнительного документа), дата документа: Начало действия исполнительного документа  </summary>
		[RSavedProperty( "N42DNRG" )]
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
				NotifyPropertyChanged( () => ExecutiveDocumentStartDate );
			}
		}

		/// <summary>Требование № (судебного акта, исполнительного документа), дата документа: Окончание действия исполнительного документа </summary>
		[RSavedProperty( "N42DTEX" )]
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
				NotifyPropertyChanged( () => ExecutiveDocumentFinishDate );
			}
		}

		/// <summary> Требование № (судебного акта, исполнительного документа), дата документа </summary>
		[RSavedProperty( "N42DOCD" )]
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
				NotifyPropertyChanged( () => ExecutiveDocumentNumber );
			}
		}

		/// <summary> Сведения о документах по обнаруженному счету: Примечание </summary>
		[RSavedProperty( "N42COMM" )]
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
				NotifyPropertyChanged( () => Comment );
			}
		}

    /// <summary>
    /// Подразделение пристава исполнителя
    /// </summary>
    public IOSPEntry BailiffDepartment
    {
      // Resolves the applicant as a bailiff department only when the applicant type is one of the
      // two department types. For any other applicant the field stays null and each read repeats
      // the check.
      get
      {
        if ( m_BailiffDepartment == null )
        {
          lock ( SyncObject )
          {
            if ( m_BailiffDepartment == null )
            {
              if ( ApplicantID != 0 )
              {
                switch ( (RObjectStandardTypes)ApplicantTypeID )
                {
                  case RObjectStandardTypes.ROSPEntry:
                  case RObjectStandardTypes.RUnifiedOSPEntry:
                    m_BailiffDepartment = (IOSPEntry)RBusinessObjectFactory.Current.GetObject( ApplicantID, ApplicantTypeID );
                    break;
                  
									default:
										break;
                }
              }
            }
          }
        }
        return m_BailiffDepartment;
      }
      set
      {
        // The department and Applicant share ApplicantID and ApplicantTypeID. Both are zeroed
        // first so that a null value leaves no stale ids.
        ApplicantID = 0;
        ApplicantTypeID = 0;
        m_BailiffDepartment = value;
        
        if( value != null )
        {
          ApplicantID = (long)value.ID;
          ApplicantTypeID = value.TypeID;
        }

        NotifyPropertyChanged( () => BailiffDepartment );
      }
    }

		/// <summary>
		/// Требование № (судебного акта, исполнительного документа): Источник выдачи и/или структурное подразделение МВД
		/// </summary>
		[RSavedProperty( "N80SDPT" )]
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
				NotifyPropertyChanged( () => ExecutiveDocumentSourceDepartment );
			}
		}

		/// <summary> Идентификатор заявителя </summary>
		[RSavedProperty( "N42MBID" )]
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
				NotifyPropertyChanged( () => ApplicantID );
			}
		}

		/// <summary>Требование № (судебного акта, исполнительного документа), дата документа: Дата принятия исполнительного документа  </summary>
		[RSavedProperty( "N42DTST" )]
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
				NotifyPropertyChanged( () => StartDate );
			}
		}

		/// <summary> Тип клиента заявителя </summary>
		[RSavedProperty( "N42MBST" )]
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
				NotifyPropertyChanged( () => ApplicantTypeID );
			}
		}

		/// <summary>Сведения о документах по обнаруженному счету: Банк кредитора</summary>
		[RSavedProperty( "N80APBK" )]
		public long ApplicantBankID
		{
			get
			{
				CheckLoad();
				return m_ApplicantBankID;
			}

			private set
			{
				m_ApplicantBankID = value;
				NotifyPropertyChanged( () => ApplicantBankID );
			}
		}
    
		/// <summary>
		/// Adds an entry with an empty number. Blank entries are skipped by the DebtorAccountNumber
		/// getter and never produce a link in MakeAutoRestrictions.
		/// </summary>
		internal RArrestDocument.RArrestedAccount AddAccount()
		{
			RArrestDocument.RArrestedAccount result = null;

			RArrestDocument.RArrestedAccountCollection accounts = m_DebtorAccountNumbers;
			
			result = new RArrestDocument.RArrestedAccount(string.Empty, accounts);
			accounts.Add( result );
			
			return result;
		}

		/// <summary>
		/// No notification is raised here; RaiseDebtorAccountPropertyChanged announces the change
		/// separately.
		/// </summary>
		internal void RemoveAccount( RArrestDocument.RArrestedAccount account )
		{
			RArrestDocument.RArrestedAccountCollection accounts = m_DebtorAccountNumbers;
			accounts.Remove( account );
		}

		/// <summary> Сведения о документах по обнаруженному счету: Счет кредитора </summary>
		[RSavedProperty( "N80ACCN" )]
		public string ApplicantAccountNumber
		{
			get
			{
				CheckLoad();
				return m_ApplicantAccountNumber;
			}

			set
			{
				m_ApplicantAccountNumber = value;
				NotifyPropertyChanged( () => ApplicantAccountNumber );
			}
		}
		#endregion Методы свойства Debtor, и его поля

		/// <summary> Сведения о состоянии счета: Идентификатор вида ограничения</summary>
		[RSavedProperty( "N42DOBR" )]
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
				NotifyPropertyChanged( () => TypicalRestrictID );
			}
		}

		/// <summary>Идентификатор файла загрузки документа в систему </summary>
		[RSavedProperty( "N42FRID" )]
		public long? FileReceiveID
		{
			// VirtLoad assigns this only when the column is not null, so a null column leaves the
			// previous value in place.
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

		/// <summary> Источник подачи документа  </summary>
		[RSavedProperty( "N42SOID" )]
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

		#region Методы свойства Bailiff и сопутствующих ему полей
		/// <summary> Вид и номер документа, который является основанием для взыскания </summary>
		[RSavedProperty( "N80BNUM" )]
		public string BailiffDocumentNumber
		{
			// Returns null while no bailiff is present, but the stored number is kept, so
			// switching the flag back on restores it. VirtSave reads this getter, so a document
			// without a bailiff is saved with a null number.
			get
			{
				CheckLoad();

				if( !IsBailiffPresent )
				{
					return null;
				}

				return m_BailiffDocumentNumber;
			}

			set
			{
				m_BailiffDocumentNumber = value;

				NotifyPropertyChanged( () => BailiffDocumentNumber );
			}
		}

		/// <summary> Дата документа, который является основанием для взыскания </summary>
		[RSavedProperty( "N80BDAT" )]
		public DateTime? BailiffDocumentDate
		{
			get
			{
				CheckLoad();
				if( !IsBailiffPresent )
				{
					return null;
				}

				return m_BailiffDocumentDate;
			}

			set
			{
				m_BailiffDocumentDate = value;
				NotifyPropertyChanged( () => BailiffDocumentDate );
			}
		}

		/// <summary> Идентификатор сотрудника подразделения, выполняющего процедуру взыскания </summary>
		[RSavedProperty( "N80BAID" )]
		public decimal BailiffID
		{
			// Unlike the document number and date, this getter ignores the bailiff flag. VirtSave
			// writes 0 instead when the flag is off.
			get
			{
				CheckLoad();
				return m_BailiffID;
			}
			private set
			{
				m_BailiffID = value;
				NotifyPropertyChanged( () => BailiffID );
			}
		}

		#endregion

		#region Методы свойства TypicalRestriction и сопутствующих ему полей
		/// <summary>
		/// Типовое ограничение на операции по этому документу
		/// </summary>
		public ITypicalRestriction TypicalRestriction
		{
			// Resolved lazily from TypicalRestrictID and cached until VirtLoad or the setter
			// replaces it.
			get
			{
				if( m_TypicalRestriction == null && TypicalRestrictID != 0 )
				{
					m_TypicalRestriction = RBusinessObjectFactory.Current.GetObject<ITypicalRestriction>( TypicalRestrictID );
				}

				return m_TypicalRestriction;
			}
			// Compares by id, not by reference. A different id is rejected while any sum has been
			// collected; otherwise it is pushed to the restriction and notified. Example: old id 7
			// and new id 7 cause no exception and no notification, but the cached object is still
			// replaced.
			set
			{
				bool isChaged = false;

				long oldID = TypicalRestrictID;
				long newID = 0;

				if( value != null )
				{
					newID = (long)value.ID;
				}

				if( oldID != newID )
				{
					isChaged = true;
				}
				
				if( isChaged && IsAnySummaCollected )
				{
					throw new InvalidOperationException( "Нельзя менять типовое ограничение, если есть взысканная сумма" );
				}

				m_TypicalRestriction = value;
				TypicalRestrictID = (long)( m_TypicalRestriction != null ? m_TypicalRestriction.ID : 0 );

				if( isChaged )
				{
					Restriction.RestrictionType = m_TypicalRestriction;
					NotifyPropertyChanged( () => TypicalRestriction );
				}
			}
		}

		/// <summary>
		/// Becomes true at the first non-deleted restriction whose collected sum has a value other
		/// than zero. A null or zero amount counts as nothing collected.
		/// </summary>
		public bool IsAnySummaCollected
		{
			get
			{
				bool result = false;

				RObjectRestrictionCollection restrictions = ObjectRestrictionCollection;

				foreach( RObjectRestriction restriction in restrictions )
				{
					if( !restriction.Deleted )
					{
						result = restriction.TempSum.AmountInMinimalUnit.HasValue && ( restriction.TempSum.AmountInMinimalUnit != 0 || !restriction.TempSum.AmountInMinimalUnit.HasValue );
					}

					if( result )
					{
						break;
					}
				}

				return result;
			}
		}
		#endregion

		#region Методы свойства ApplicantBank и сопутствующих ему полей
		public IBank ApplicantBank
		{
			// Loaded once from ApplicantBankID and cached until the setter replaces it.
			get
			{
				if( m_ApplicantBank == null && ApplicantBankID != 0 )
				{
					m_ApplicantBank = RBusinessObjectFactory.Current.GetObject<IBank>( ApplicantBankID );
				}

				return m_ApplicantBank;
			}
			set
			{
				// Нельзя сравнивать именно ссылки, т.к. ID могут совпадать, а ссылки быть разными
				// Поэтому сначала присваиваем новое значение ссылке
				m_ApplicantBank = value;

				ApplicantBankID = m_ApplicantBank != null ? (long)m_ApplicantBank.ID : 0;

				NotifyPropertyChanged( () => ApplicantBank );
			}
		}
		#endregion

		#region Методы свойства Debtor и сопутствующих ему полей
		/// <summary>
		/// Должник, то есть владелец изначальных документов
		/// </summary>
		[RValidateProperty]
		public IObject Debtor
		{
			// Loaded only when both the id and the type id are non-zero, then cached.
			get
			{
				if( m_Debtor == null && DebtorID != 0 && DebtorTypeID != 0 )
				{
					m_Debtor = RBusinessObjectFactory.Current.GetObject( DebtorID, DebtorTypeID );
				}

				return m_Debtor;
			}
			set
			{
				decimal oldID = DebtorID;
				long oldTypeID = DebtorTypeID;
				decimal newID = 0;
				long newTypeID = 0;

				if( value != null )
				{
					newID = value.ID;
					newTypeID = value.TypeID;
				}

				m_Debtor = value;
				DebtorID = Convert.ToInt64( m_Debtor != null ? m_Debtor.ID : 0 );
				DebtorTypeID = m_Debtor != null ? m_Debtor.TypeID : 0;

				// Notifications fire only when the id or type changes, and DebtorAccountNumber is
				// among them. That name matches the one RArrestDocument_PropertyChanged watches,
				// so changing the debtor marks the restrictions for relinking.
				if( oldID != newID || oldTypeID != newTypeID )
				{
					NotifyPropertyChanged( () => Debtor );
					NotifyPropertyChanged( () => DebtorAccountNumber );
				}
			}
		}
		#endregion

		#region Методы свойства Bailiff и сопутствующих ему полей
		public INatural Bailiff
		{
			// Returns null when there is no bailiff id or the bailiff flag is off. Otherwise the
			// person is loaded once as an Employee-type object.
			get
			{
				INatural result = null;

				if( BailiffID != 0 && IsBailiffPresent )
				{
					if( m_Bailiff == null )
					{
						m_Bailiff = (INatural)RBusinessObjectFactory.Current.GetObject( BailiffID, RObjectStandardTypes.Employee );
					}
					result = m_Bailiff;
				}

				return result;
			}

			set
			{
				m_Bailiff = value;

				BailiffID = m_Bailiff != null ? m_Bailiff.ID : 0;

				NotifyPropertyChanged( () => Bailiff );
			}
		}
		#endregion

		#region Методы свойства Applicant и сопутствующих ему полей
		public IObject Applicant
		{
			get
			{
				// Loaded only when both applicant ids are non-zero, then cached. BailiffDepartment
				// keeps its own cache over the same ids.
				if( m_Applicant == null && ApplicantID != 0 && ApplicantTypeID != 0 )
				{
					m_Applicant = RBusinessObjectFactory.Current.GetObject( ApplicantID, ApplicantTypeID );
				}

				return m_Applicant;
			}
			set
			{
				m_Applicant = value;
				ApplicantID = m_Applicant != null ? (long)m_Applicant.ID : 0;
				ApplicantTypeID = m_Applicant != null ? m_Applicant.TypeID : 0;

				NotifyPropertyChanged( () => Applicant );
			}
		}
		#endregion

		#region Методы свойства CollectAmount
		/// <summary>
		/// Raises the DebtorAccountNumber name that RArrestDocument_PropertyChanged reacts to, so
		/// account edits made through the collection can trigger a relink.
		/// </summary>
		internal void RaiseDebtorAccountPropertyChanged()
		{
			RaisePropertyChanged( () => DebtorAccountNumber );
		}
		#endregion

		#region Методы загрузки/выгрузки данных
		protected override void VirtLoad( IRSaveProvider provider )
		{
			// Expects exactly one row for this ID. If there is no row, RDBNotFoundException is
			// thrown with the id in its message.
			RArrestDocumentLoadService service = new RArrestDocumentLoadService( ID );
			using( IRDataReader reader = service.GetDataReader( provider ) )
			{
				if( reader.Read() )
				{
					this.Load( (System.Data.IDataRecord)reader );
				}
				else
				{
					throw new RDBNotFoundException( "Не найден документ взыскания с идентификатором " + ID );
				}
			}
		}

		protected override void VirtLoad( System.Data.IDataRecord reader )
		{
			object value = null;

			SetID( Convert.ToDecimal( reader[ "N42DOID" ] ) );

			SetTypeID( Convert.ToInt64( reader[ "N42OBTP" ] ) );

			ApplicationStateID = Convert.ToInt32( reader[ "N42SCDE" ] );

			Name = Convert.ToString( reader[ "N42DOCN" ] );

			// Flags are read before any bailiff fields. The bailiff-related getters consult
			// IsBailiffPresent, so it must already be set.
			SetStringFlags( Convert.ToString( reader[ "N42FLAG" ] ) );

			ExecutiveDocumentNumber = Convert.ToString( reader[ "N42DOCD" ] );

			ExecutiveDocumentSourceDepartment = Convert.ToString( reader[ "N80SDPT" ] );

			DebtorID = Convert.ToInt64( reader[ "N42CLID" ] );
			DebtorTypeID = Convert.ToInt64( reader[ "N42CLTP" ] );

			// Goes through the setter, so the comma-separated column text is split into account
			// entries. A blank column leaves the collection from Initialize unchanged.
			DebtorAccountNumber = Convert.ToString( reader[ "N80ACCN" ] );

			value = reader[ "N42MBID" ];

			// Nullable applicant and bank columns become 0, which the lazy getters treat as "not
			// set".
			ApplicantID = value == System.DBNull.Value ? 0 : Convert.ToInt64( value );

			value = reader[ "N42MBST" ];
			ApplicantTypeID = value == System.DBNull.Value ? 0 : Convert.ToInt64( value );

			value = reader[ "N80APBK" ];
			ApplicantBankID = value == System.DBNull.Value ? 0 : Convert.ToInt64( value );

			ApplicantAccountNumber = Convert.ToString( reader[ "N80AACN" ] );

			value = reader[ "N42DOBR" ];
			// With no stored typical restriction, the default one is chosen and cached
			// immediately. With a stored id, the cached object is cleared so that the getter
			// reloads it for that id.
			if( value == System.DBNull.Value )
			{
				// Пытаемся подобрать другой вид типового ограничения
				ITypicalRestriction typicalRestrict = GetDefaultTypeRestriction();

				if( typicalRestrict != null )
				{
					TypicalRestrictID = (long)typicalRestrict.ID;
					m_TypicalRestriction = typicalRestrict;
				}
			}
			else
			{
				TypicalRestrictID = Convert.ToInt64( value );
				m_TypicalRestriction = null;
			}

			value = reader[ "N80BAID" ];

			BailiffID = value == System.DBNull.Value ? 0 : Convert.ToDecimal( value );

			// Convert.ToString turns a database null into an empty string, not null.
			BailiffDocumentNumber = Convert.ToString( reader[ "N80BNUM" ] );

			// The minimum sum is always in resident currency, whatever the document's own
			// currency.
			ICurrency currency = RCurrency.ResidentCurrency;

			MinCollectingAmount = new RSum();
			MinCollectingAmount.Currency = currency;

			value = reader[ "N80MINS" ];
			if( value != System.DBNull.Value )
			{
				MinCollectingAmount.AmountInMinimalUnit = Convert.ToDecimal( value );
			}

			value = reader[ "N80BDAT" ];
			if( value == System.DBNull.Value )
			{
				BailiffDocumentDate = null;
			}
			else
			{
				BailiffDocumentDate = Convert.ToDateTime( value );
			}

			value = reader[ "N42DNRG" ];
			if( value == System.DBNull.Value )
			{
				ExecutiveDocumentStartDate = null;
			}
			else
			{
				ExecutiveDocumentStartDate = Convert.ToDateTime( value );
			}

			value = reader[ "N42DTST" ];
			if( value == System.DBNull.Value )
			{
				StartDate = null;
			}
			else
			{
				StartDate = Convert.ToDateTime( value );
			}

			value = reader[ "N42DTEX" ];
			if( value == System.DBNull.Value )
			{
				ExecutiveDocumentFinishDate = null;
			}
			else
			{
				ExecutiveDocumentFinishDate = Convert.ToDateTime( value );
			}

			value = reader[ "N42FRID" ];
			if( value != System.DBNull.Value )
			{
				FileReceiveID = Convert.ToInt64( value );
			}

			Source = (ObjectSource)Convert.ToInt32( reader[ "N42SOID" ] );

			Comment = Convert.ToString( reader[ "N42COMM" ] );

			// Drops the cached restriction and unsubscribes from its source sum. The next access
			// picks the first restriction in the collection again.
			Restriction = null;

			if( IsEditMode )
			{
				this.SavedPropColl.SetDinProp(this);
			}
		}
		#endregion Методы загрузки/выгрузки данных

		#region Методы проверки и валидации
		/// <summary>
		/// Checks are chosen by property name, compared case-insensitively, and are skipped
		/// entirely for a deleted document.
		/// </summary>
		protected override IErrorCollection VirtCheckValue( string propName, object propValue )
		{
			IErrorCollection result = base.VirtCheckValue( propName, propValue );

			if( !Deleted )
			{
				if( String.Compare( propName, GetPropertyName( () => Debtor ), true ) == 0 )
				{
					if( Debtor == null )
					{
						result.Add( new RError( "TEXT", "Не задан должник" ) );
					}
				}
				else if( String.Compare( propName, GetPropertyName( () => CollectAmount ), true ) == 0 )
				{
					if( CollectAmount.AmountInMinimalUnit == null || CollectAmount.AmountInMinimalUnit.Value <= 0 )
					{
						result.Add( new RError( "TEXT", "Не задана сумма взыскания" ) );
					}
				}
				else if( String.Compare( propName, GetPropertyName( () => MinCollectingAmount ), true ) == 0 )
				{
					// Null sums count as 0. Example: Summa 1000 and a minimum of 1500 give an
					// error unless only full collection is allowed, because in that case VirtSave
					// zeroes the minimum anyway.
					decimal amount = this.Summa == null ? 0 : (decimal)this.Summa;
					decimal minAmount = this.MinCollectingSumma == null ? 0 : (decimal)this.MinCollectingSumma;
					if( !IsCollectOnlyFullSumma && minAmount > amount )
					{
						result.Add( new RError( "TEXT", "Минимальная сумма взыскания превышает сумму взыскания" ) );
					}
				}
				else if( String.Compare( propName, GetPropertyName( () => DebtorAccountNumber ), true ) == 0 )
				{
					string debtorAccountNumber = this.DebtorAccountNumber;

					if( String.IsNullOrWhiteSpace( debtorAccountNumber ) )
					{
						result.Add( new RError( "TEXT", "Не задан счет для взыскания" ) );
					}
					else if( Debtor != null )
					{
						// The length check applies to the whole comma-joined string. Only strings
						// of at least 20 characters reach the database check, whose error text is
						// turned into errors together with its parameters.
						if( debtorAccountNumber.Length < 20 )
						{
							result.Add( new RError( "TEXT", string.Format( "Счет '{0}' не найден", debtorAccountNumber ) ) );
						}
						else
						{
							RArrestCheckDebtorAccountService service = new RArrestCheckDebtorAccountService( this.DebtorID, this.DebtorTypeID, debtorAccountNumber );
							service.Execute();
							if( !String.IsNullOrWhiteSpace( service.Errors ) )
							{
								result.AddRange( new RErrorCollection( service.Errors, service.ErrorParameters ) );
							}
						}
					}
				}
			}

			return result;
		}

		protected override void VirtDelete( IRSaveProvider pConnection )
		{
			RArrestDocumentDeleteService delService = new RArrestDocumentDeleteService( ID );
			delService.Execute( pConnection );
		}

		/// <summary>
		/// Adds each account entry's own validation errors to those of the base class.
		/// </summary>
		protected override IErrorCollection VirtValidateBeforeSaving( IRSaveProvider provider )
		{
			IErrorCollection result = base.VirtValidateBeforeSaving( provider );

			if( m_DebtorAccountNumbers != null )
			{
				foreach( RArrestDocument.RArrestedAccount arrestedAccount in m_DebtorAccountNumbers )
				{
					result.AddRange( arrestedAccount.Validate() );
				}
			}

			return result;
		}
		#endregion

		#region Методы сохранения
		protected override bool IsChanged()
		{
			bool result = base.IsChanged();

			return result;
		}

		/// <summary>
		/// The whole save runs under SyncObject, so lazy builds on other threads wait for it to
		/// finish.
		/// </summary>
		protected override void VirtSave( IRSaveProvider pConnection )
		{
			lock( SyncObject )
			{
				// Приведение приоритета к допустимым границам
				PriorityOrder = PriorityOrder;

				if( IsCollectOnlyFullSumma )
				{
					MinCollectingAmount.AmountInMinimalUnit = 0;
				}

				if( New || Changed )
				{
					// The update service is assigned to the insert-service variable, so both
					// accept the same parameter set below.
					RArrestDocumentInsertService service;

					if( New )
					{
						service = new RArrestDocumentInsertService( ID );
					}
					else
					{
						service = new RArrestDocumentUpdateService( ID );
					}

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
					// Null sums are written as 0.
					service.Summa = Summa ?? 0;
					service.MinCollectSumma = MinCollectingSumma ?? 0;
					service.CurrencyID = CurrencyID;
					service.DebtorAccount = DebtorAccountNumber;
					service.DebtorID = DebtorID;
					service.DebtorTypeID = DebtorTypeID;
					service.ApplicantBankID = ApplicantBankID;
					service.ApplicantAccount = ApplicantAccountNumber;
					service.TypicalRestrictID = TypicalRestrictID;
					service.BailiffDocumentNumber = BailiffDocumentNumber;
					service.BailiffDocumentDate = BailiffDocumentDate;
					// Writes 0 instead of the stored id when no bailiff is present.
					service.BailiffID = IsBailiffPresent ? (long)BailiffID : 0;

					service.Execute( pConnection );

					if( New )
					{
						// A new document takes the id that the insert service returns.
						SetID( service.ArrestID );
					}
				}
				else
				{
					// An unchanged header is not rewritten; only the modify event is recorded.
					SetEvent_ModifyObject( pConnection, this );
				}

				// Relinks with the save's own provider and the script state's date instead of a
				// pooled provider and the environment date. It does nothing unless the
				// restrictions were marked invalid.
				MakeAutoRestrictions( pConnection, pConnection.ScriptState.ODDT );

				base.VirtSave( pConnection );
			}
		}
		#endregion

		#region Методы инициализации объекта для работы с интерфейсом
		/// <summary>
		/// Типовое ограничение на операции по документу
		/// </summary>
		private RObjectRestriction Restriction
		{
			// Double-checked creation: it takes the first restriction of the document, or creates
			// one with the typical restriction, the Works state, resident-currency sums and
			// priority 0, and adds it to the collection.
			get
			{
				RObjectRestriction result = m_Restriction;

				if( result == null )
				{
					lock( SyncObject )
					{
						result = m_Restriction;

						if( result == null )
						{
							foreach( RObjectRestriction restriction in ObjectRestrictionCollection )
							{
								result = restriction;
								break;
							}

							if( result == null )
							{
								result = new RObjectRestriction( true );
								result.Owner = this;
								result.RestrictionType = TypicalRestriction;
								result.ApplicationState = RObjectRestrictionState.Works;
								result.TempSum.Currency = RCurrency.ResidentCurrency;
								result.SourceSum.Currency = RCurrency.ResidentCurrency;
								result.PriorityOrder = 0;
								ObjectRestrictionCollection.Add( result );
							}

							// Assigned through the setter so that the source-sum handler is
							// attached to the chosen restriction.
							Restriction = result;
						}
					}
				}
				
				return result;
			}
			set
			{
				// The old handler is removed before the new one is added, so only the current
				// restriction's source sum drives notifications. Removing with a new delegate
				// instance works because delegates compare equal by target and method.
				if( m_Restriction != null && m_Restriction.SourceSum != null )
				{
					m_Restriction.SourceSum.PropertyChanged -= new PropertyChangedEventHandler( ArrestAmount_PropertyChanged );
				}

				m_Restriction = value;

				if( m_Restriction != null && m_Restriction.SourceSum != null )
				{
					m_Restriction.SourceSum.PropertyChanged += new PropertyChangedEventHandler( ArrestAmount_PropertyChanged );
				}
			}
		}


		/// <summary>
		/// Требуемая сумма ареста
		/// </summary>
		[RValidateProperty]
		public ISum CollectAmount
		{
			// Reading this may create the restriction, since the sum lives on it.
			get
			{
				CheckLoad();
				return Restriction.SourceSum;
			}
		}

		public ISum RestCollectAmount
		{
			get
			{
				// Both amounts must have values, because Nullable.Value throws otherwise. Example:
				// required 10000 and collected 2500 give 7500 in the required sum's currency.
				RSum result = new RSum( CollectAmount.Currency, this.CollectAmount.AmountInMinimalUnit.Value - this.CollectedSumma.Value );
				
				return result;
			}
		}

		/// <summary>
		/// Фактически арестованная сумма
		/// </summary>
		public ISum CollectedAmount
		{
			get
			{
				CheckLoad();
				return Restriction.TempSum;
			}
		}

		/// <summary>
		/// Предоставленная для ареста минимальная общая сумма. Здесь задается в минимальной единице
		/// </summary>
		[RValidateProperty]
		public ISum MinCollectingAmount
		{
			get
			{
				CheckLoad();
				return m_MinCollectingAmount;
			}
			set
			{
				// The value must be an RSum, because the cast throws for any other ISum.
				m_MinCollectingAmount = (RSum)value;
				NotifyPropertyChanged( () => MinCollectingAmount );
			}
		}

		[RSavedProperty( "N80MINS" )]
		internal decimal? MinCollectingSumma
		{
			get
			{
				return this.MinCollectingAmount.AmountInMinimalUnit;
			}
		}

		[RSavedProperty( "N80SSUM" )]
		internal decimal? Summa
		{
			get
			{
				return this.CollectAmount.AmountInMinimalUnit;
			}
		}

		internal decimal? CollectedSumma
		{
			get
			{
				return this.CollectedAmount.AmountInMinimalUnit;
			}
		}

		[RSavedProperty( "B20CURC" )]
		internal long CurrencyID
		{
			get
			{
				// Derived from the required sum's currency, which must therefore be set.
				return Convert.ToInt64( this.Currency.ID );
			}
		}

		public ICurrency Currency
		{
			get
			{
				return this.CollectAmount.Currency;
			}
		}

		/// <summary>
		/// Приоритет обработки ограничения
		/// </summary>
		[RValidateProperty]
		[RSavedProperty( "B20RANG" )]
		public int PriorityOrder
		{
			// Exposes priority relative to the typical restriction's minimum. Example: minimum 10
			// and stored 13 give 3. The restriction must have a RestrictionType.
			get
			{
				CheckLoad();
				RObjectRestriction restriction = Restriction;
				int result = Math.Max(0,restriction.PriorityOrder - restriction.RestrictionType.MinPriority );
				return result;
			}

			set
			{
				RObjectRestriction restriction = Restriction;
				restriction.PriorityOrder = Math.Min( restriction.RestrictionType.MaxPriority, value + restriction.RestrictionType.MinPriority );
				RaisePropertyChanged( () => PriorityOrder );
			}
		}

		/// <summary>
		/// Double-checked lookup of the first template owned by this document. When none is found,
		/// m_IsTemplateIsPresent turns false so later reads return null without querying.
		/// </summary>
		private IRetailPaymentTemplate GetPaymentTemplate()
		{
			IRetailPaymentTemplate result = m_PaymentTemplate;

			if( result == null )
			{
				lock( SyncObject )
				{
					result = m_PaymentTemplate;

					if( result == null && m_IsTemplateIsPresent )
					{
						IPaymentTemplateCollection getTemplateService = ServiceLocator.Instance.Resolve<IPaymentTemplateCollection>();
						getTemplateService.Owner = this;
						getTemplateService.Load();

						foreach( IRetailPaymentTemplate curTemplate in getTemplateService )
						{
							result = curTemplate;
							break;
						}

						if( result == null )
						{
							m_IsTemplateIsPresent = false;
						}

						m_PaymentTemplate = result;
					}
				}
			}

			return result;
		}
		/// <summary>
		/// Шаблон документа взыскания
		/// </summary>
		[RValidateProperty]
		public IRetailPaymentTemplate PaymentTemplate
		{
			get
			{
				return GetPaymentTemplate();
			}
		}

		private long PaymentTemplateID
		{
			get
			{
				long result = 0;
				// 0 when the document has no template.
				IRetailPaymentTemplate template = PaymentTemplate;

				if( template != null )
				{
					result = Convert.ToInt64( template.ID );
				}

				return result;
			}
		}

		/// <summary>
		/// Clears the cache and re-enables lookup under the lock. The notifications are raised
		/// after the lock is released.
		/// </summary>
		internal void ResetPaymentTemplate()
		{
			lock( SyncObject )
			{
				m_PaymentTemplate = null;
				m_IsTemplateIsPresent = true;
			}
			RaisePropertyChanged( () => PaymentTemplate );
			RaisePropertyChanged( () => PaymentTemplateID );
		}
		#endregion

		/// <summary>
		/// Пометка ограничений для пересчета
		/// </summary>
		private void DeleteLinksAndRestrictions()
		{
			// Only sets the flag; the actual link changes happen later in MakeAutoRestrictions.
			// The condition amounts to "new, or entered by a user". Example: a loaded document
			// from another source is not marked, so ResetRestrictions is needed to force a relink.
			if( DebtorID != 0 )
			{
				if( New || ( !New && Source == ObjectSource.User ) )
				{
					m_bIsRestrictionsInvalid = true;
				}
			}
		}

		/// <summary>
		/// Attached to the current restriction's source sum. An Amount change re-announces every
		/// property derived from the sums, and a Currency change re-announces CurrencyID.
		/// </summary>
		private void ArrestAmount_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if( e.PropertyName == "Amount" )
			{
				NotifyPropertyChanged( () => Summa );
				NotifyPropertyChanged( () => CollectAmount );
				NotifyPropertyChanged( () => RestCollectAmount );
				NotifyPropertyChanged( () => CollectedAmount );
			}
			else if( e.PropertyName == "Currency" )
			{
				NotifyPropertyChanged( () => CurrencyID );
			}
		}

		/// <summary>
		/// Per-account data for one collection. It holds the amount to collect, expressed in the
		/// document currency and converted lazily to the account currency, and the account's
		/// available sum computed when the instance is built.
		/// </summary>
		internal class AccountCollectingInfo : ObservableObject
		{
			private RCollectDocument m_Collect;
			private IObjectLink m_AccountToRestrictionLink;
			private IObject m_Agreement;
			private ISum m_AccountRestSumma;
			private bool m_IsCanEdit;
			private DateTime m_OperDate;
			private ISum m_CollectSumma;
			private ISum m_CollectSummaEqv;
			private decimal m_ExchangeRateGroup;

			internal AccountCollectingInfo( RCollectDocument collect, IObjectLink accountToRestrictionLink, RObjectRestriction restriction, IAccount account, DateTime operDate, IRSaveProvider provider, long exchangeRateGroup )
			{
				m_Collect = collect;
				// Subscribing to the document lets a StartDate change clear AccountRestSumma.
				m_Collect.PropertyChanged += new PropertyChangedEventHandler( Collect_PropertyChanged );

				m_AccountToRestrictionLink = accountToRestrictionLink;
				Restriction = restriction;
				Account = account;
				m_Agreement = account.Owner;
				m_IsCanEdit = true;
				m_OperDate = operDate;
				m_ExchangeRateGroup = exchangeRateGroup;

				// The equivalent starts at 0 in the document's currency. Changing its Amount
				// discards the converted CollectSumma.
				m_CollectSummaEqv = new RSum( collect.Currency, 0 );
				m_CollectSummaEqv.PropertyChanged += new PropertyChangedEventHandler( CollectSummaEqv_PropertyChanged );

				//----- Инициализация доступной суммы на счете ---
				RGetAccountAvailableSummaService getAccountAvailableSummaService = new RGetAccountAvailableSummaService( (long)restriction.ID, (long)account.ID, restriction.PriorityOrder, operDate, exchangeRateGroup, CurrencyExchangeDirection.DirectExchange );
				getAccountAvailableSummaService.Execute( provider );
				m_AccountRestSumma = new RSum( account.Currency, getAccountAvailableSummaService.Result );
				//------------------------------------------------
				Restriction.PropertyChanged += new PropertyChangedEventHandler( Restriction_PropertyChanged );
				Restriction.SourceSum.PropertyChanged += new PropertyChangedEventHandler( Restriction_PropertyChanged );
			}

			void CollectSummaEqv_PropertyChanged( object sender, PropertyChangedEventArgs e )
			{
				if( e.PropertyName == "Amount" )
				{
					ResetCollectSumma();
				}
			}

			private void ResetCollectSumma()
			{
				m_CollectSumma = null;

				RaisePropertyChanged( () => CollectSumma );
			}

			/// <summary>
			/// After a StartDate change, AccountRestSumma returns null until a new instance is
			/// built, since nothing in this class recomputes it.
			/// </summary>
			void Collect_PropertyChanged( object sender, PropertyChangedEventArgs e )
			{
				if( e.PropertyName == "StartDate" )
				{
					ResetAccountRestSumma();
				}
			}

			public RCollectDocument CollectDocument
			{
				get
				{
					return m_Collect;
				}
			}

			public void Detach()
			{
				Restriction.PropertyChanged -= new PropertyChangedEventHandler( Restriction_PropertyChanged );
				Restriction.SourceSum.PropertyChanged -= new PropertyChangedEventHandler( Restriction_PropertyChanged );
			}

			private void ResetAccountRestSumma()
			{
				m_AccountRestSumma = null;

				RaisePropertyChanged( () => AccountRestSumma );
			}

			void Restriction_PropertyChanged( object sender, PropertyChangedEventArgs e )
			{
				if( sender is RObjectRestriction )
				{
					if( String.Compare( e.PropertyName, "SourceSum", true ) == 0 )
					{
						return;
					}
					else if( String.Compare( e.PropertyName, "PriorityOrder", true ) == 0 )
					{
						return;
					}
				}
			}

			internal RObjectRestriction Restriction
			{
				get;
				set;
			}

			/// <summary>
			/// Заарестованная на текущий счет сумма
			/// </summary>
			public ISum CollectSummaEqv
			{
				get
				{
					return m_CollectSummaEqv;
				}
			}

			/// <summary>
			/// Cумма взыскания на текущий счет
			/// </summary>
			public ISum CollectSumma
			{
				// Converts the equivalent into the account currency on first read, locking on the
				// document. A zero amount or a matching currency skips conversion, a conversion
				// with no result gives 0, and negative values are clamped to 0. Example: an
				// equivalent of -50 in the account currency gives 0.
				get
				{
					ISum result = m_CollectSumma;

					if( result == null )
					{
						lock( m_Collect )
						{
							result = m_CollectSumma;

							if( result == null )
							{
								ISum eqv = CollectSummaEqv;

								// The equivalent must have an amount, because the cast from a null
								// decimal throws.
								decimal amount = (decimal)eqv.AmountInMinimalUnit;

								if( amount != 0 && !Account.Currency.Equals( eqv.Currency ) )
								{
									DateTime opDate = m_OperDate;

									CurrencyConverter converter = new CurrencyConverter( eqv, Account.Currency, opDate, m_ExchangeRateGroup, CurrencyExchangeDirection.DirectExchange );
									converter.Execute();
									
									amount = 0;
									if( converter.DestinationSum.AmountInMinimalUnit != null )
									{
										amount = converter.DestinationSum.AmountInMinimalUnit.Value;
									}
								}

								amount = Math.Max( amount, 0 );

								result = new RSum( Account.Currency, amount );
								m_CollectSumma = result;
							}
						}
					}

					return result;
				}
				// A value set here is kept only until the equivalent's Amount changes next.
				set
				{
					m_CollectSumma = value;
					RaisePropertyChanged( () => CollectSumma );
				}
			}

			/// <summary>
			/// Заарестованная на текущий счет сумма в валюте счета
			/// </summary>
			public ISum AccountRestSumma
			{
				get
				{
					ISum result = m_AccountRestSumma;

					return result;
				}
			}

			/// <summary>
			/// Счет, на который наложен арест (взыскание)
			/// </summary>
			public IAccount Account { get; set; }

			/// <summary>
			/// Договор, к которому относится счет
			/// </summary>
			public IObject Agree
			{
				// The account's owner, captured when the instance was built.
				get
				{
					return m_Agreement;
				}
			}

			/// <summary>
			/// Starts as true; only internal code can change it.
			/// </summary>
			public bool IsCanEdit
			{
				get
				{
					return m_IsCanEdit;
				}

				internal set
				{
					m_IsCanEdit = value;
				}
			}
		}
	}
}
