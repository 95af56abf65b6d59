/*
 * Business object for an analytical bank account. It is loaded and saved through the stored
 * procedures named in its attributes, and each persisted column sits in a backing field behind a
 * property that first calls CheckLoad. Each identifier property (currency, group type, balance
 * account, consolidated account, settlement bank, department, owner) is paired with an object
 * property that resolves and caches the related object; writing either side raises change events
 * for both. Rests and turnovers come from database functions, or are computed locally from the
 * debit and credit fields for the current value date. Account numbers are built by
 * stored-procedure services or by a template plus a check-key generator. Officer users are kept as
 * object links and diffed on save, and three checkbox lists mirror flags stored in the
 * extended-properties XML, with cross-list cancellation rules.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using QUARATOR.ABS.Interfaces;
using QUARATOR.Business.Agree;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Core;
using QUARATOR.Business.Core.AdditionalInfo;
using QUARATOR.Business.Financial.Account.Internal.Service;
using QUARATOR.Business.Money;
using QUARATOR.Business.TypeManager;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.Core.Security;
using QUARATOR.BusinessFactory;
using System.Xml;
using QUARATOR.Financial.Account.Services;
using QUARATOR.Unity.Core;

namespace QUARATOR.Business.Financial
{
    /// <summary>
    /// Представляет текущий счет клиента
    /// </summary>
    [RSavedProcedure("AC.Account_Save")]
    [RLoadProcedure("AC.Account_GetCRS", AutoAddErrorParam = false)]
    [RSavedClassProperty("p_nACNC", "p_nACNC", "ID", LoadOraType = DbParameterType.Number, LoadDirection = ParameterDirection.Input, SavedDirection = ParameterDirection.InputOutput, SavedOraType = DbParameterType.Number)]
    [RSavedClassProperty("N67ACST", "p_nACST", "ApplicationStateID")]
    [RSavedClassProperty("N67ACCN", "p_sACCN", "Name")]
    [RSavedClassProperty("", "p_bNew", "New", SavedOraType = DbParameterType.Number, SavedDirection = ParameterDirection.Input)]
    public class RAccount : RBusinessObject<AccountState>, IAccount
    {
        /// <summary>
        /// Backing field for Empty. It is created on the first read of Empty and then shared by
        /// every caller in the process.
        /// </summary>
        private static RAccount _emptyAccount;

        /// <summary>
        ///  Пустой счет
        /// </summary>
        public static RAccount Empty
        {
            // Builds the shared placeholder once. New false and _IsLoad true mark it as already
            // loaded, so CheckLoad-guarded getters never try to fetch it from the database. Its
            // currency, type and consolidated account are set to the resident currency and the
            // matching empty objects, so reads on the placeholder return usable defaults rather
            // than nulls.
            get
            {
                if (_emptyAccount == null)
                {
                    _emptyAccount = new RAccount();
                    _emptyAccount.New = false;
                    _emptyAccount._IsLoad = true;
                    _emptyAccount.Name = string.Empty;
                    _emptyAccount.Currency = RCurrency.ResidentCurrency;
                    _emptyAccount.AccountType = RAccountType.Empty;
                    _emptyAccount.ConsolidatedAccount = RConsolidatedAccount.Empty;
                }

                return _emptyAccount;
            }
        }

        /// <summary>
        /// Error code added when the settlement bank has no BIK; the bank ID is passed as the
        /// error's argument text.
        /// </summary>
        private const string c_sErrCode_NoBIK = "L1106";
        /// <summary>
        /// Error code added by GenerateAccountKey(out) when key generation yields an empty string;
        /// its argument packs the number, type ID, BIK and bank ID separated by '^'.
        /// </summary>
        private const string c_sErrCode_GenerateFailed = "L1219";

        /// <summary>
        /// Lengths computed once in the static constructor: the total number length, a constant
        /// part of 9 and the remaining user part. Field initializers run before the static
        /// constructor body, so _AccountNumLenght starts at -1, which the constructor reads as "not
        /// configured".
        /// </summary>
        public static readonly int _AccountConstPartLenght;
        public static readonly int _AccountNumLenght = -1;
        public static readonly int _AccountUserPartLength;

        /// <summary>
        /// Rest queries. The long form binds a rest date; the short form has no :adRestDate
        /// placeholder and is chosen by AccountRest when no date is given. Both take the account
        /// ID, the ACPR property bits and a one-letter rest type.
        /// </summary>
        private static string sAccountRestSQL = "Select FIN.AccountRest(:anAccId, :anAccAcpr, :asRestType, :adRestDate) from Dual";
        private static string sAccountRestSqlShort = "Select FIN.AccountRest(:anAccId, :anAccAcpr, :asRestType) from Dual";

        /// <summary>
        /// Variants used when AccountRest is called with nRes equal to 1. They also bind ValueDate
        /// as :adValdDate, and their result is wrapped in the resident currency instead of the
        /// account currency.
        /// </summary>
        private static string sAccountRestSQLNres = "Select FIN.AccountRestR(:anAccId, :anAccAcpr, :adValdDate, :asRestType, :adRestDate) from Dual";
        private static string sAccountRestSQLNresShort = "Select FIN.AccountRestR(:anAccId, :anAccAcpr, :adValdDate, :asRestType) from Dual";

        /// <summary>
        /// Turnover query used by AccountTurn. Both date bounds are always bound, as null when a
        /// bound is not supplied.
        /// </summary>
        private static string sAccountTurnSQL = "Select   FIN.AccTurn(:anAccId, :asTurnType, :adTurnDate1, :adTurnDate2) from Dual";

        /// <summary>
        /// Income/expense symbol passed to the number template as parameter IESB. It is set only
        /// through SetIncomeExpenseSymbol, which caps it at five characters.
        /// </summary>
        private string _IESB = string.Empty;
        private string _BACC = string.Empty;

        /// <summary>
        /// The backing fields below hold column values as loaded or edited. Their properties call
        /// CheckLoad before reading and raise change events only when a written value differs,
        /// unless noted otherwise.
        /// </summary>
        private decimal _ACRC;
        protected decimal _acgn;
        /// <summary>
        /// Cache of the resolved group type. The AccountType getter replaces it whenever its ID no
        /// longer equals ACGN.
        /// </summary>
        private IBaseAccountType _accountType;

        /// <summary>
        /// Cache of the balance account object. It is reused only while its Name equals
        /// BalanceAccountNumber.
        /// </summary>
        private IAccountingPlanAccount _balanceAccount;

        private string _BLV1;

        private decimal? _SANM;
        private IConsolidatedAccount _consolidatedAccount;

        /// <summary>
        /// The getter object remembers the filter it was built with and is asked IsNeedRefresh
        /// before reuse. availableConsolidatedAccounts wraps its result with a leading empty entry.
        /// </summary>
        private AvailableConsolidatedAccountsGetter availableConsolidatedAccountsGetter;
        private ObservableCollectionWithViewFactory<IConsolidatedAccount> availableConsolidatedAccounts;


        private decimal? _SBCD;
        private IBank _settlementBank;

        private string _COAC;
        private decimal? _OWID;
        private IDepartment _ownerDepartment;
        private decimal? _MBID;
        private decimal? _MBST;
        private IObject _owner;
        private DateTime? _STCD;
        private DateTime? _CLDT;
        private decimal? _CEID;
        private decimal? _OEID;
        private decimal? _SEID;
        private decimal? _PHID;
        private decimal? _ACPR;
        private decimal? _ACCT;
        private DateTime? _VALD;
        private double? _DSCT;
        private double? _CSCT;
        private decimal? _TAGO;
        private decimal? _CLSN;
        private string _AHCD;

        private static string sSQL = "Select FIN.AccountRest(:ACNC, NULL, 'R') from Dual";

        /// <summary>
        /// Real rest cached by the first read of Rest. Nothing in this class clears it, so later
        /// edits to the limits or the value date do not change what Rest returns.
        /// </summary>
        private ISum _rest;

        private static string _interest_SQL = "Select INTEREST.RATE(:ACNC) from Dual";
        /// <summary>
        /// Cached rate. It stays null when the query returns no row or a database null, so the
        /// query is repeated on the next read of Interest.
        /// </summary>
        private decimal? _interest;

        /// <summary>
        /// Typical link member ID used by SaveObjectLinksOnly when it creates officer links. It is
        /// assigned when the user lists are first built.
        /// </summary>
        private decimal d_responseOfficerLinkID;
        /// <summary>
        /// col_initialUsers is the snapshot of officers as read from the links, and col_users is
        /// the editable list exposed by Users. SaveObjectLinksOnly compares the two by user ID to
        /// decide which links to add or mark deleted.
        /// </summary>
        private RUsers col_initialUsers;
        private RUsers col_users;
        private bool bCreateNewIfLoadFail;
        private decimal? _AGID;
        private string _ATYP;
        /// <summary>
        /// Raw extended-properties XML text. xmlExtendProperties is its parsed form and is rebuilt
        /// from the text whenever it is null.
        /// </summary>
        private string sExtendProperties;
        private XmlDocument xmlExtendProperties;

        /// <summary>
        /// Checkbox lists that mirror sections of the extended-properties XML. They are built
        /// lazily; null means "rebuild on the next read".
        /// </summary>
        private ObservableCollection<NamedValue> objPeriodicityStatementsList = null;
        private ObservableCollection<NamedValue> objWhoProvidedStatementsList = null;
        private ObservableCollection<NamedValue> objProcedureIssuingStatementsList = null;

        /// <summary>
        /// Lazy cache for ResidentAccountNumberLength. The flag separates "not read yet" from "read
        /// and absent", so a missing setting is looked up only once.
        /// </summary>
        private static int? residentAccountNumberLength = null;
        private static bool initResidentAccountNumberLength = false;

        /// <summary>
        /// Reads the configured number length from the first item of the AccLength user collection.
        /// When there is no item or its Name is null, the length stays at -1 and is replaced with
        /// 20. The user part is the total minus the constant 9, clamped at zero: 20 gives 11, and a
        /// configured 7 gives -2, which becomes 0. A non-numeric Name makes Convert.ToInt32 throw
        /// inside the type initializer.
        /// </summary>
        static RAccount()
        {
            IStandardCollectionItem lengthItem = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AccLength).FirstOrDefault();
            if (lengthItem != null && lengthItem.Name != null)
            {
                _AccountNumLenght = Convert.ToInt32(lengthItem.Name);
            }

            if (_AccountNumLenght == -1)
            {
                _AccountNumLenght = 20;
            }

            _AccountConstPartLenght = 9;
            _AccountUserPartLength = _AccountNumLenght - _AccountConstPartLenght;
            if (_AccountUserPartLength < 0)
            {
                _AccountUserPartLength = 0;
            }
        }

        /// <summary>
        /// Создаёт счет
        /// </summary>
        public RAccount()
            : base()
        {
        }

        /// <summary>
        /// Создаёт счет
        /// </summary>
        /// <param name="state">Состояние счета</param>
        public RAccount(AccountState state = default(AccountState))
            : this()
        {
            // A call with no arguments binds to the parameterless constructor, because C# prefers
            // the candidate with no omitted optional parameters. This overload runs only when a
            // state is passed explicitly, and it sets ApplicationState after the base construction
            // is done.
            ApplicationState = state;
        }

        /// <summary>
        /// Создаёт счет
        /// </summary>
        /// <param name="id">Идентификатор счета в ИБД</param>
        public RAccount(decimal id) : base(id) { }

        /// <summary>
        /// Extends the base initialisation by tagging the object with the AnalyticalAccount type
        /// ID, which identifies the object's kind to the framework.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            SetTypeID(RObjectStandardTypes.AnalyticalAccount);
        }

        /// <summary>
        /// Создаёт счет
        /// </summary>
        /// <param name="id">Идентификатор счета в ИБД</param>
        /// <param name="name">Номер счета</param>
        /// <param name="loaded">Счёт уже загружен, либо это новый пустой счёт, который не надо пытаться загружать</param>
        internal RAccount(decimal id, string name, bool loaded) : base(id, name)
        {
            // Both flags take the same value. With loaded true, CheckLoad does not fetch and the
            // object also counts as new. With false, the object loads lazily on the first guarded
            // read and is not new.
            _IsLoad = loaded;
            New = loaded;
        }

        /// <summary>
        /// Идентификатор валюты
        /// </summary>
        [RSavedProperty("N67ACRC", "p_nACRC")]
        public decimal curc
        {
            // Triggers the lazy load first, so an unloaded account reports its stored currency
            // rather than the unset default of 0.
            get
            {
                CheckLoad();
                return _ACRC;
            }
            set
            {
                // Raises events for both the ID and the derived Currency, so views bound to either
                // refresh.
                if (_ACRC != value)
                {
                    _ACRC = value;
                    NotifyPropertyChanged(() => curc);
                    NotifyPropertyChanged(() => Currency);
                }
            }
        }

        /// <summary>
        /// Валюта
        /// </summary>
        [RValidateProperty]
        public ICurrency Currency
        {
            // ID 0 maps to RCurrency.Empty; any other ID is resolved through RCurrency.GetCurrency
            // on every read, because this property caches nothing.
            get
            {
                if (curc == 0)
                {
                    return RCurrency.Empty;
                }
                return RCurrency.GetCurrency(curc);
            }
            set
            {
                // null and RCurrency.Empty both clear the ID to 0. Otherwise the ID is written
                // only when it differs, so assigning the same currency again raises no events.
                if (value == null || value == RCurrency.Empty)
                {
                    curc = 0;
                }
                else
                {
                    if (_ACRC != value.ID)
                    {
                        curc = value.ID;
                    }
                }
            }
        }

        /// <summary>
        /// Идентификатор групповое имя счета
        /// </summary>
        [RSavedProperty("N67ACGN", "p_nACGN")]
        protected decimal _ACGN
        {
            // Persisted view of the group ID. Its setter writes the field directly, without the
            // balance-number sync done by the public ACGN setter.
            get
            {
                CheckLoad();
                return _acgn;
            }
            set
            {
                if (_acgn != value)
                {
                    _acgn = value;
                    NotifyPropertyChanged(() => ACGN);
                    NotifyPropertyChanged(() => AccountType);
                }
            }
        }

        public virtual decimal ACGN
        {
            get
            {
                CheckLoad();
                return _ACGN;
            }
            set
            {
                // Keeps BalanceAccountNumber in step with the group type. An empty number takes
                // the new type's number. A number equal to the old type's number moves to the new
                // type's number, or is cleared when the new ID is not positive. A number the user
                // changed away from the old type's is left alone. Example: old type "X", new type
                // "Y": the number "X" becomes "Y", while the number "Z" stays "Z". Both types are
                // looked up before _ACGN is overwritten, because the old one is needed for the
                // comparison.
                if (_ACGN != value)
                {
                    IAccountType oldAcctype = _ACGN > 0 ? RAccountType.GetAccountType(_ACGN) : null;
                    IAccountType newAcctype = value > 0 ? RAccountType.GetAccountType(value) : null;

                    _ACGN = value;

                    if (string.IsNullOrEmpty(BalanceAccountNumber))
                    {
                        if (newAcctype != null)
                        {
                            BalanceAccountNumber = newAcctype.BalanceAccountNumber;
                        }
                    }
                    else
                    {
                        if ((oldAcctype != null) && BalanceAccountNumber == oldAcctype.BalanceAccountNumber)
                        {
                            if (newAcctype != null)
                            {
                                BalanceAccountNumber = newAcctype.BalanceAccountNumber;
                            }
                            else
                            {
                                BalanceAccountNumber = string.Empty;
                            }
                        }
                    }

                    NotifyPropertyChanged(() => ACGN);
                    NotifyPropertyChanged(() => AccountType);
                }
            }
        }


        /// <summary>
        /// Групповое имя счета
        /// </summary>
        [RValidateProperty]
        public virtual IBaseAccountType AccountType
        {
            // Resolves the type only when ACGN is non-zero and OwnerTypeID is set and is not the
            // ConsolidatedAccount type. Otherwise the cache is overwritten with
            // RAccountType.Empty, so an account without an owner type reports an empty type even
            // when ACGN is set. The cached object is reused while its ID still equals ACGN.
            get
            {
                if (ACGN != 0 && !(OwnerTypeID == null || OwnerTypeID == (long)RObjectStandardTypes.ConsolidatedAccount))
                {
                    if ((_accountType == null) || (ACGN != _accountType.ID))
                    {
                        _accountType = RAccountType.GetAccountType(ACGN);
                    }
                }
                else
                {
                    _accountType = RAccountType.Empty;
                }
                return _accountType;
            }
            set
            {
                // null is normalised to RAccountType.Empty. For department accounts the owner type
                // is copied from the type's MemberType before ACGN is written; writing ACGN then
                // runs the balance-number sync. On a later read the getter may still replace the
                // assigned object, under the owner-type conditions it checks.
                if (_accountType != value)
                {
                    _accountType = value;
                    if (_accountType == null)
                    {
                        _accountType = RAccountType.Empty;
                    }

                    if (IsDepartmentAccount)
                    {
                        OwnerTypeID = _accountType.MemberType;
                    }

                    ACGN = _accountType.ID;
                }
            }
        }

        /// <summary>
        /// Загрузка объекта типа счёта из ридера
        /// </summary>
        /// <param name="reader"></param>
        public void LoadAccountType(IDataRecord reader)
        {
            // Builds the type from the N67ACGN column of the current record and lets it load its
            // own columns from the same record, so no separate fetch is needed. Only the cache is
            // set, not _acgn, and the getter keeps the object only while its ID equals ACGN.
            _accountType = RBusinessObjectFactory.Current.CreateObject<IAccountType>(Convert.ToDecimal(reader["N67ACGN"]));
            _accountType.Load(reader);
        }

        /// <summary>
        /// Идентификатор типа счета
        /// </summary>
        [RSavedProperty("N67BACC", "p_sBACC")]
        public string BalanceAccountNumber
        {
            get
            {
                CheckLoad();
                return _BACC;
            }
            set
            {
                // Also raises BalanceAccount, whose getter re-resolves the object by number on the
                // next read.
                if (_BACC != value)
                {
                    _BACC = value;
                    NotifyPropertyChanged(() => BalanceAccountNumber);
                    NotifyPropertyChanged(() => BalanceAccount);
                }
            }
        }

        /// <summary>
        /// Балансовый счет аналитического учëта
        /// </summary>
        public IAccountingPlanAccount BalanceAccount
        {
            // An empty number gives null. Otherwise the cached plan account is reused while its
            // Name equals the number, and a mismatch resolves a new one through the
            // IAccountingPlanAccountHelper registered in the service locator.
            get
            {
                if (string.IsNullOrEmpty(BalanceAccountNumber))
                {
                    _balanceAccount = null;
                }
                else
                {
                    if (_balanceAccount == null || _balanceAccount.Name != BalanceAccountNumber)
                    {
                        IAccountingPlanAccountHelper helper = ServiceLocator.Instance.Resolve<IAccountingPlanAccountHelper>();
                        _balanceAccount = helper.GetIIAccountFromNumber(BalanceAccountNumber);
                    }
                }
                return _balanceAccount;
            }
            set
            {
                // null clears the number to an empty string. A non-null object writes its Name as
                // the number, which keeps the getter's cache check true for that object.
                if (value != _balanceAccount)
                {
                    _balanceAccount = value;
                    if (_balanceAccount == null)
                    {
                        BalanceAccountNumber = string.Empty;
                    }
                    else
                    {
                        if (_balanceAccount.Name != BalanceAccountNumber)
                        {
                            BalanceAccountNumber = _balanceAccount.Name;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Уровень 1
        /// </summary>
        [RSavedProperty("N67BLV1", "p_sBLV1")]
        public string BalanceLevel1
        {
            get
            {
                CheckLoad();
                return _BLV1;
            }
            // Unlike most setters here, this one writes and raises its event even when the value
            // is unchanged.
            set
            {
                _BLV1 = value;
                NotifyPropertyChanged(() => BalanceLevel1);
            }
        }

        /// <summary>
        /// Идентификатор транзитного счёта (для подключений).
        /// </summary>
        [RSavedProperty("N67SANM", "p_nSANM")]
        public decimal? ConsolidatedAccountID
        {
            get
            {
                CheckLoad();
                return _SANM;
            }
            set
            {
                if (!Nullable.Equals(_SANM, value))
                {
                    _SANM = value;
                    NotifyPropertyChanged(() => ConsolidatedAccountID);
                    NotifyPropertyChanged(() => ConsolidatedAccount);
                }
            }
        }

        public IConsolidatedAccount ConsolidatedAccount
        {
            // Only positive IDs are resolved. The object is fetched through the environment's
            // factory and loaded at once; any load exception is swallowed and leaves null. A
            // dangling ID therefore reads as "no consolidated account", while
            // ConsolidatedAccountID keeps its value.
            get
            {
                if (ConsolidatedAccountID != null && ConsolidatedAccountID > 0)
                {
                    if (_consolidatedAccount == null || _consolidatedAccount.ID != ConsolidatedAccountID.Value)
                    {
                        _consolidatedAccount = REnvironment.Current.BusinessObjectFactory.GetObject<RConsolidatedAccount>(ConsolidatedAccountID.Value);
                        try
                        {
                            _consolidatedAccount.Load();
                        }
                        catch (Exception)
                        {
                            _consolidatedAccount = null;
                        }
                    }
                }
                else
                {
                    _consolidatedAccount = null;
                }

                return _consolidatedAccount;
            }
            set
            {
                // Writing the object updates the ID, which raises events for both members; null
                // clears the ID.
                if (_consolidatedAccount != value)
                {
                    _consolidatedAccount = value;
                    if (_consolidatedAccount == null)
                    {
                        ConsolidatedAccountID = null;
                    }
                    else
                    {
                        ConsolidatedAccountID = _consolidatedAccount.ID;
                    }
                }
            }
        }

        /// <summary>
        /// Доступные для текущего счета транзитные счета.
        /// </summary>
        public ObservableCollectionWithViewFactory<IConsolidatedAccount> AvailableConsolidatedAccounts
        {
            get
            {
                // The getter object is rebuilt when it is missing, or when IsNeedRefresh reports
                // that the currency, settlement bank, owner type or balance flag changed since it
                // was built. The balance flag is passed as 0 for balance accounts and 1 otherwise.
                // Each rebuild creates a new collection instance, and the leading
                // RConsolidatedAccount.Empty entry lets a selector offer "none".
                if (availableConsolidatedAccountsGetter == null || availableConsolidatedAccountsGetter.IsNeedRefresh(curc, SettlementBankID, OwnerTypeID, (IsAccountBalance) ? 0 : 1))
                {
                    availableConsolidatedAccountsGetter = new AvailableConsolidatedAccountsGetter(curc, SettlementBankID, OwnerTypeID, null, (IsAccountBalance) ? 0 : 1);
                    availableConsolidatedAccountsGetter.Load();
                    availableConsolidatedAccounts = new ObservableCollectionWithViewFactory<IConsolidatedAccount>(availableConsolidatedAccountsGetter);
                    availableConsolidatedAccounts.Insert(0, RConsolidatedAccount.Empty);
                }

                return availableConsolidatedAccounts;
            }
        }

        /// <summary>
        /// Идентификатор расчётного банка
        /// </summary>
        [RSavedProperty("N67SBCD", "p_nSBCD")]
        internal decimal? SettlementBankID
        {
            get
            {
                CheckLoad();
                return _SBCD;
            }
            set
            {
                if (!Nullable.Equals(_SBCD, value))
                {
                    _SBCD = value;
                    NotifyPropertyChanged(() => SettlementBankID);
                    NotifyPropertyChanged(() => SettlementBank);
                }
            }
        }

        /// <summary>
        /// Расчётный банк
        /// </summary>
        public IBank SettlementBank
        {
            get
            {
                // Fetches from the factory on every read, unlike the cached lookups above. A
                // missing or non-positive ID yields the factory's empty IBank object rather than
                // null.
                if (SettlementBankID != null && SettlementBankID > 0)
                {
                    _settlementBank = RBusinessObjectFactory.Current.GetObject(SettlementBankID, typeof(IBank)) as IBank;
                }
                else
                {
                    _settlementBank = RBusinessObjectFactory.Current.GetEmptyObject(typeof(IBank)) as IBank;
                }

                return _settlementBank;
            }
            set
            {
                // A null bank clears the ID; otherwise the bank's ID is stored. The next read
                // fetches the object by that ID again.
                if (_settlementBank != value)
                {
                    _settlementBank = value;
                    if (_settlementBank == null)
                    {
                        SettlementBankID = null;
                    }
                    else
                    {
                        SettlementBankID = _settlementBank.ID;
                    }
                }
            }
        }

        /// <summary>
        /// Комментарии к счету
        /// </summary>
        [RSavedProperty("N67COAC", "p_sCOAC")]
        public string Comment
        {
            get
            {
                CheckLoad();
                return _COAC;
            }
            set
            {
                if (_COAC != value)
                {
                    _COAC = value;
                    NotifyPropertyChanged(() => Comment);
                }
            }
        }

        /// <summary>
        /// Идентификатор branch'а, ответственного за счет
        /// </summary>
        [RSavedProperty("N67OWID", "p_nOWID")]
        internal decimal? OwnerDepartmentID
        {
            get
            {
                CheckLoad();
                return _OWID;
            }
            set
            {
                if (!Nullable.Equals(_OWID, value))
                {
                    _OWID = value;
                    NotifyPropertyChanged(() => OwnerDepartmentID);
                    NotifyPropertyChanged(() => OwnerDepartment);
                }
            }
        }

        /// <summary>
        /// Branch, ответственный за счет
        /// </summary>
        public IDepartment OwnerDepartment
        {
            // A null ID is treated as 0, which resolves to the factory's empty department. The
            // cache is replaced whenever its ID differs from the stored ID.
            get
            {
                decimal ownerDepartmentID = OwnerDepartmentID.HasValue ? OwnerDepartmentID.Value : 0;
                if ((_ownerDepartment == null) || (_ownerDepartment.ID != ownerDepartmentID))
                {
                    _ownerDepartment = (ownerDepartmentID == 0 ? RBusinessObjectFactory.Current.GetEmptyObject(typeof(IDepartment)) : RBusinessObjectFactory.Current.GetObject(ownerDepartmentID, typeof(IDepartment))) as IDepartment;
                }
                return _ownerDepartment;
            }
            set
            {
                // The change handler moves from the old department to the new one, so only the
                // current department feeds changes back. Assigning a department also copies its
                // Bank into SettlementBank, and null or RDepartment.Empty clears both IDs. The IDs
                // are written before _ownerDepartment is replaced, so events raised by those
                // writes still see the old cached object.
                if (_ownerDepartment != value)
                {
                    if (_ownerDepartment != null)
                    {
                        _ownerDepartment.PropertyChanged -= _ownerDepartment_PropertyChanged;
                    }

                    if (value == null || value == RDepartment.Empty)
                    {
                        OwnerDepartmentID = null;
                        SettlementBank = null;
                    }
                    else
                    {
                        OwnerDepartmentID = value.ID;
                        SettlementBank = value.Bank;
                    }

                    _ownerDepartment = value;

                    if (_ownerDepartment != null)
                    {
                        _ownerDepartment.PropertyChanged += _ownerDepartment_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Keeps this account in step when the attached department changes in place: a new ID is
        /// copied into OwnerDepartmentID and a new Bank into SettlementBank. All other property
        /// names are ignored.
        /// </summary>
        void _ownerDepartment_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IDepartment o = sender as IDepartment;
            if (o == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "ID":
                    OwnerDepartmentID = o.ID;
                    break;

                case "Bank":
                    SettlementBank = o.Bank;
                    break;
            }
        }

        /// <summary>
        /// Ответственная за счет персоналия (идентификатор владельца счета)
        /// </summary>
        [RSavedProperty("N67MBID", "p_nMBID")]
        public decimal? OwnerId
        {
            get
            {
                CheckLoad();
                return _MBID;
            }
            set
            {
                if (!Nullable.Equals(_MBID, value))
                {
                    _MBID = value;
                    NotifyPropertyChanged(() => OwnerId);
                    NotifyPropertyChanged(() => Owner);
                }
            }
        }

        /// <summary>
        /// Ответственная за счет персоналия (тип владельца счета)
        /// </summary>
        [RSavedProperty("N67MBST", "p_nMBST")]
        public decimal? OwnerTypeID
        {
            get
            {
                CheckLoad();
                return _MBST;
            }
            set
            {
                if (!Nullable.Equals(_MBST, value))
                {
                    _MBST = value;
                    NotifyPropertyChanged(() => OwnerTypeID);
                    NotifyPropertyChanged(() => Owner);
                }
            }
        }

        /// <summary>
        /// Владелец счета
        /// </summary>
        public IObject Owner
        {
            // Returns null unless both OwnerId and OwnerTypeID are non-zero. The cached owner is
            // reused while both its ID and its TypeID match. Otherwise, type 120 is loaded as an
            // IDepartment and every other type goes through the factory by type ID. If loading
            // throws and the owner ID equals OwnerDepartmentID, the department object is used
            // instead; otherwise the result is null.
            get
            {
                if ((OwnerId == null || OwnerId == 0) || (OwnerTypeID == null || OwnerTypeID == 0))
                {
                    _owner = null;
                }
                else
                {
                    if ((_owner == null) || ((_owner.ID != OwnerId.Value) || ((decimal)_owner.TypeID != OwnerTypeID.Value)))
                    {
                        try
                        {
                            if (OwnerTypeID.Value == 120)
                            {
                                _owner = RBusinessObjectFactory.Current.GetObject(OwnerId.Value, typeof(IDepartment));
                            }
                            else
                            {
                                _owner = RBusinessObjectFactory.Current.GetObject(OwnerId.Value, OwnerTypeID.Value);
                            }
                        }
                        catch (Exception)
                        {
                            if (OwnerId == OwnerDepartmentID)
                            {
                                _owner = OwnerDepartment;
                            }
                            else
                            {
                                _owner = null;
                            }
                        }
                    }
                }
                return _owner;
            }
            set
            {
                // As with OwnerDepartment, the change handler is moved to the new owner. null
                // clears both the ID and the type; otherwise both are taken from the object, with
                // TypeID converted to decimal.
                if (_owner != value)
                {
                    if (_owner != null)
                    {
                        _owner.PropertyChanged -= _owner_PropertyChanged;
                    }

                    if (value == null)
                    {
                        OwnerId = null;
                        OwnerTypeID = null;
                    }
                    else
                    {
                        OwnerId = value.ID;
                        OwnerTypeID = (decimal)value.TypeID;
                    }
                    _owner = value;

                    if (_owner != null)
                    {
                        _owner.PropertyChanged += _owner_PropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Follows in-place changes of the attached owner: an ID change updates OwnerId, and a
        /// TypeID change is written to TypeID.
        /// </summary>
        private void _owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IObject o = sender as IObject;
            if (o == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "ID":
                    OwnerId = o.ID;
                    break;

                case "TypeID":
                    TypeID = o.TypeID;
                    break;
            }
        }

        /// <summary>
        /// Дата открытия
        /// </summary>
        [RSavedProperty("N67STCD", "p_dSTCD")]
        public DateTime? StartDate
        {
            get
            {
                CheckLoad();
                return _STCD;
            }
            set
            {
                // The HasValue/Value comparison matches Nullable.Equals: null to null and equal
                // dates raise nothing, and any other change raises one event. CloseDate and
                // ValueDate follow the same pattern.
                if ((_STCD.HasValue != value.HasValue) || (_STCD.HasValue && _STCD.Value != value.Value))
                {
                    _STCD = value;
                    NotifyPropertyChanged(() => StartDate);
                }
            }
        }

        /// <summary>
        /// Дата закрытия
        /// </summary>
        [RSavedProperty("N67CLDT", "p_dCLDT")]
        public DateTime? CloseDate
        {
            get
            {
                CheckLoad();
                return _CLDT;
            }
            set
            {
                if ((_CLDT.HasValue != value.HasValue) || (_CLDT.HasValue && _CLDT.Value != value.Value))
                {
                    _CLDT = value;
                    NotifyPropertyChanged(() => CloseDate);
                }
            }
        }

        /// <summary>
        /// Идентификатор сотрудника, закрывшего счет
        /// </summary>
        [RSavedProperty("N67CEID", "p_nCEID")]
        protected decimal? CEID
        {
            // Protected persisted field; CloseEmployeeID is its public face. Changes raise the
            // event for CloseEmployeeID only.
            get
            {
                CheckLoad();
                return _CEID;
            }
            set
            {
                if (!Nullable.Equals(_CEID, value))
                {
                    _CEID = value;
                    NotifyPropertyChanged(() => CloseEmployeeID);
                }
            }
        }

        public decimal? CloseEmployeeID
        {
            // Never returns null, because a missing ID reads as 0. Writing null still stores null,
            // so reading it back gives 0.
            get
            {
                return new decimal?(CEID.HasValue ? CEID.Value : 0);
            }
            set
            {
                CEID = value;
            }
        }

        /// <summary>
        /// Идентификатор сотрудника, открывшего счет
        /// </summary>
        [RSavedProperty("N67OEID", "p_nOEID")]
        protected decimal? OEID
        {
            get
            {
                CheckLoad();
                return _OEID;
            }
            set
            {
                if (!Nullable.Equals(_OEID, value))
                {
                    _OEID = value;
                    NotifyPropertyChanged(() => OpenEmployeeID);
                }
            }
        }

        public decimal OpenEmployeeID
        {
            // The same mapping with a non-nullable type: a missing opener ID reads as 0.
            get
            {
                return OEID == null ? 0 : OEID.Value;
            }
            set
            {
                OEID = value;
            }
        }

        /// <summary>
        /// Идентификатор первичного документа, затронувшего счет
        /// </summary>
        [RSavedProperty("N67SEID", "p_nSEID")]
        public decimal? OperDocId
        {
            get
            {
                CheckLoad();
                return _SEID;
            }
            set
            {
                if (!Nullable.Equals(_SEID, value))
                {
                    _SEID = value;
                    NotifyPropertyChanged(() => OperDocId);
                }
            }
        }

        /// <summary>
        /// Идентификатор стадии жизни счета
        /// </summary>
        [RSavedProperty("N67PHID", "p_nPHID")]
        public decimal? PhaseId
        {
            get
            {
                CheckLoad();
                return _PHID;
            }
            set
            {
                if (!Nullable.Equals(_PHID, value))
                {
                    _PHID = value;
                    NotifyPropertyChanged(() => PhaseId);
                }
            }
        }

        /// <summary>
        /// Поле, хранящее свойства счета
        /// </summary>
        [RSavedProperty("N67ACPR", "p_nACPR")]
        public decimal? ACPR
        {
            // Bit set of account properties. Changes raise events for the two views
            // (AccountProperties and AccountPropertiesFlags) rather than for ACPR itself.
            get
            {
                CheckLoad();
                return _ACPR;
            }
            set
            {
                if (!Nullable.Equals(_ACPR, value))
                {
                    _ACPR = value;
                    NotifyPropertyChanged(() => AccountProperties);
                    NotifyPropertyChanged(() => AccountPropertiesFlags);
                }
            }
        }

        /// <summary>
        /// Свойства счета
        /// </summary>
        public decimal AccountProperties
        {
            // null reads as 0, so every flag reads false on an account whose properties were never
            // set.
            get
            {
                return ACPR == null ? 0 : ACPR.Value;
            }
            set
            {
                ACPR = value;
            }
        }

        /// <summary>
        /// Свойства счета (установка бит)
        /// </summary>
        internal RAccountPropertiesFlags AccountPropertiesFlags
        {
            get
            {
                return (RAccountPropertiesFlags)AccountProperties;
            }
            // The enum goes through int and back to decimal on the way into ACPR, so all of its
            // bits are stored as one number.
            set
            {
                AccountProperties = (int)value;
            }
        }

        /// <summary>
        /// Влияет ли счет на лимит по картам
        /// </summary>
        public bool IsAffectsCardsLimit
        {
            // Each flag property reads one bit of AccountPropertiesFlags. A write rebuilds the
            // whole flags value with that bit set or cleared, so setting a flag on an account
            // whose ACPR is null stores an explicit number. The flag setter raises its own event
            // even when the bit was already in that state, while ACPR raises its events only on a
            // real change. Example: with flags 0, setting IsActiv stores the IsActiv bit value in
            // ACPR; setting it again leaves ACPR unchanged but still raises IsActiv.
            get
            {
                return BitUtility.BitGet(AccountPropertiesFlags, RAccountPropertiesFlags.IsAffectsCardsLimit);
            }
            set
            {
                AccountPropertiesFlags = BitUtility.SetFlag(AccountPropertiesFlags, RAccountPropertiesFlags.IsAffectsCardsLimit, value);
                NotifyPropertyChanged("IsAffectsCardsLimit");
            }
        }

        /// <summary>
        /// Является ли счет активным
        /// </summary>
        public bool IsActiv
        {
            get
            {
                return BitUtility.BitGet(AccountPropertiesFlags, RAccountPropertiesFlags.IsActiv);
            }
            set
            {
                AccountPropertiesFlags = BitUtility.SetFlag(AccountPropertiesFlags, RAccountPropertiesFlags.IsActiv, value);
                NotifyPropertyChanged("IsActiv");
            }
        }

        /// <summary>
        /// Является ли счет пассивным
        /// </summary>
        public bool IsPassiv
        {
            get
            {
                // AccountRest uses this bit for the sign of the locally computed rest: +1 for
                // passive accounts, -1 otherwise.
                return BitUtility.BitGet(AccountPropertiesFlags, RAccountPropertiesFlags.IsPassiv);
            }
            set
            {
                AccountPropertiesFlags = BitUtility.SetFlag(AccountPropertiesFlags, RAccountPropertiesFlags.IsPassiv, value);
                NotifyPropertyChanged("IsPassiv");
            }
        }

        /// <summary>
        /// Является ли счет балансовым
        /// </summary>
        public bool IsAccountBalance
        {
            get
            {
                // This bit also feeds the 0/1 filter of AvailableConsolidatedAccounts, so toggling
                // it makes that list rebuild on its next read.
                return BitUtility.BitGet(AccountPropertiesFlags, RAccountPropertiesFlags.IsAccountBalance);
            }
            set
            {
                AccountPropertiesFlags = BitUtility.SetFlag(AccountPropertiesFlags, RAccountPropertiesFlags.IsAccountBalance, value);
                NotifyPropertyChanged("IsAccountBalance");
            }
        }

        /// <summary>
        /// Не контролировать остатки по счету
        /// </summary>
        public bool NotValidateResidues
        {
            get
            {
                return BitUtility.BitGet(AccountPropertiesFlags, RAccountPropertiesFlags.NotValidateResidues);
            }
            set
            {
                AccountPropertiesFlags = BitUtility.SetFlag(AccountPropertiesFlags, RAccountPropertiesFlags.NotValidateResidues, value);
                NotifyPropertyChanged("NotValidateResidues");
            }
        }

        /// <summary>
        /// Не вести операции по счету
        /// </summary>
        public bool NotKeepRecords
        {
            get
            {
                return BitUtility.BitGet(AccountPropertiesFlags, RAccountPropertiesFlags.NotKeepRecords);
            }
            set
            {
                AccountPropertiesFlags = BitUtility.SetFlag(AccountPropertiesFlags, RAccountPropertiesFlags.NotKeepRecords, value);
                NotifyPropertyChanged("NotKeepRecords");
            }
        }

        /// <summary>
        /// Счет является технологическим
        /// </summary>
        public bool IsTechnological
        {
            get
            {
                return BitUtility.BitGet(AccountPropertiesFlags, RAccountPropertiesFlags.IsTechnological);
            }
            set
            {
                AccountPropertiesFlags = BitUtility.SetFlag(AccountPropertiesFlags, RAccountPropertiesFlags.IsTechnological, value);
                NotifyPropertyChanged("IsTechnological");
            }
        }

        /// <summary>
        /// Только для резидента
        /// </summary>
        public bool OnlyForResident
        {
            get
            {
                return BitUtility.BitGet(AccountPropertiesFlags, RAccountPropertiesFlags.OnlyForResident);
            }
            set
            {
                AccountPropertiesFlags = BitUtility.SetFlag(AccountPropertiesFlags, RAccountPropertiesFlags.OnlyForResident, value);
                NotifyPropertyChanged("OnlyForResident");
            }
        }

        /// <summary>
        /// Только для нерезидента
        /// </summary>
        public bool OnlyForNotResident
        {
            get
            {
                return BitUtility.BitGet(AccountPropertiesFlags, RAccountPropertiesFlags.OnlyForNotResident);
            }
            set
            {
                AccountPropertiesFlags = BitUtility.SetFlag(AccountPropertiesFlags, RAccountPropertiesFlags.OnlyForNotResident, value);
                NotifyPropertyChanged("OnlyForNotResident");
            }
        }

        /// <summary>
        /// Признак, является ли счет кассовым
        /// </summary>
        public bool IsCashAccount
        {
            get
            {
                return BitUtility.BitGet(AccountPropertiesFlags, RAccountPropertiesFlags.CashAccount);
            }
            set
            {
                AccountPropertiesFlags = BitUtility.SetFlag(AccountPropertiesFlags, RAccountPropertiesFlags.CashAccount, value);
                NotifyPropertyChanged("IsCashAccount");
            }
        }

        /// <summary>
        /// Зпрет на списание средов
        /// </summary>
        public bool IsAccountRestrictionExists
        {
            get
            {
                return BitUtility.BitGet(AccountPropertiesFlags, RAccountPropertiesFlags.AccountRestrictionExists);
            }
            set
            {
                AccountPropertiesFlags = BitUtility.SetFlag(AccountPropertiesFlags, RAccountPropertiesFlags.AccountRestrictionExists, value);
                NotifyPropertyChanged("IsAccountRestrictionExists");
            }
        }
        /// <summary>
        /// Просроченый долг по ссуде
        /// </summary>
        public bool IsLoanDebtAccount
        {
            get
            {
                return BitUtility.BitGet(AccountPropertiesFlags, RAccountPropertiesFlags.LoanDebtAccount);
            }
            set
            {
                AccountPropertiesFlags = BitUtility.SetFlag(AccountPropertiesFlags, RAccountPropertiesFlags.LoanDebtAccount, value);
                NotifyPropertyChanged(() => IsLoanDebtAccount);
            }
        }

        /// <summary>
        /// Групповое имя счета ЦБ-шный
        /// </summary>
        public decimal? AccountCbTypeId
        {
            // Holds _ACCT. Changes also raise AccountCbType, although that property is computed
            // from ATYP, not from this value.
            get
            {
                CheckLoad();
                return _ACCT;
            }
            set
            {
                if (!Nullable.Equals(_ACCT, value))
                {
                    _ACCT = value;
                    NotifyPropertyChanged(() => AccountCbTypeId);
                    NotifyPropertyChanged(() => AccountCbType);
                }
            }
        }

        /// <summary>
        /// Дата актуализации остатка
        /// </summary>
        [RSavedProperty("N67VALD", "p_dVALD")]
        public DateTime? ValueDate
        {
            // Also controls AccountRest: with no value date every rest is zero, and a rest
            // requested for exactly this date is computed from DSCT and CSCT instead of being
            // queried.
            get
            {
                CheckLoad();
                return _VALD;
            }
            set
            {
                if ((_VALD.HasValue != value.HasValue) || (_VALD.HasValue && _VALD.Value != value.Value))
                {
                    _VALD = value;
                    NotifyPropertyChanged(() => ValueDate);
                }
            }
        }

        /// <summary>
        /// Есть ли оборотка по счёту
        /// </summary>
        public bool HasTurnover
        {
            // True exactly when ValueDate holds a value.
            get
            {
                return ValueDate.HasValue;
            }
        }

        /// <summary>
        /// Предельная сумма дебетового остатка
        /// </summary>
        [RSavedProperty("N67DSCT", "p_nDSCT")]
        protected double? DSCT
        {
            // Debit figure stored as a double. AccountRest uses it as the input-rest component,
            // and GetAccountService and both nested services convert it to decimal.
            get
            {
                CheckLoad();
                return _DSCT;
            }
            set
            {
                if (!Nullable.Equals(value, _DSCT))
                {
                    _DSCT = value;
                    NotifyPropertyChanged(() => DSCT);
                    NotifyPropertyChanged(() => DebetSummControl);
                }
            }
        }

        [Obsolete("Используйте DebetFullSummControl")]
        public decimal DebetSummControl
        {
            // Decimal view for older callers. null reads 0, and a double outside the decimal range
            // (or NaN or infinity) also reads 0, because the OverflowException from
            // Convert.ToDecimal is swallowed.
            get
            {
                decimal result = 0;
                if (DSCT != null)
                {
                    try
                    {
                        result = Convert.ToDecimal(DSCT);
                    }
                    catch (OverflowException) { }
                }

                return result;
            }
            set
            {
                // Converting decimal to double can round values that have more significant digits
                // than a double holds.
                DSCT = Convert.ToDouble(value);
            }
        }

        public double DebetFullSummControl
        {
            get
            {
                // Exact double view; null reads 0. CreditFullSummControl is the same for CSCT.
                return DSCT == null ? 0 : DSCT.Value;
            }
            set
            {
                DSCT = value;
            }
        }

        /// <summary>
        /// Предельная сумма кредитового остатка
        /// </summary>
        [RSavedProperty("N67CSCT", "p_nCSCT")]
        protected double? CSCT
        {
            // Credit figure stored as a double. AccountRest adds it to DSCT for every rest type
            // other than Input.
            get
            {
                CheckLoad();
                return _CSCT;
            }
            set
            {
                if (!Nullable.Equals(value, _CSCT))
                {
                    _CSCT = value;
                    NotifyPropertyChanged(() => CSCT);
                    NotifyPropertyChanged(() => CreditSummControl);
                }
            }
        }

        [Obsolete("Используйте CreditFullSummControl")]
        public decimal CreditSummControl
        {
            get
            {
                decimal result = 0;
                if (CSCT != null)
                {
                    try
                    {
                        result = Convert.ToDecimal(CSCT.Value);
                    }
                    catch (OverflowException) { }
                }

                return result;
            }
            set
            {
                CSCT = Convert.ToDouble(value);
            }
        }

        public double CreditFullSummControl
        {
            get
            {
                return CSCT == null ? 0 : CSCT.Value;
            }
            set
            {
                CSCT = value;
            }
        }

        /// <summary>
        /// Целочисленный код для пользователя
        /// </summary>
        [RSavedProperty("N67TAGO", "p_nTAGO")]
        public int? ObjectTag
        {
            // Stored as a decimal and returned as an int through an explicit cast. The cast drops
            // any fraction (12.7 becomes 12) and throws OverflowException outside the int range.
            get
            {
                CheckLoad();
                decimal? _objectTag = _TAGO;
                if (_objectTag == null)
                {
                    return null;
                }
                else
                {
                    return (int)((decimal)_objectTag);
                }
            }
            set
            {
                // Always raises the event, even when the value is unchanged.
                _TAGO = value == null ? null : (decimal?)value;
                NotifyPropertyChanged(() => ObjectTag);
            }
        }

        /// <summary>
        /// Номер последовательного обращения к лимиту по картам
        /// </summary>
        [RSavedProperty("N67CLSN", "p_nCLSN")]
        protected decimal? CLSN
        {
            get
            {
                CheckLoad();
                return _CLSN;
            }
            set
            {
                if (!Nullable.Equals(_CLSN, value))
                {
                    _CLSN = value;
                    NotifyPropertyChanged(() => CardLimitSeqNum);
                }
            }
        }

        public decimal CardLimitSeqNum
        {
            // null reads as 0.
            get
            {
                return CLSN == null ? 0 : CLSN.Value;
            }
            set
            {
                CLSN = value;
            }
        }

        /// <summary>
        /// Контролируемый показатель
        /// </summary>
        [RSavedProperty("N67AHCD", "p_sAHCD")]
        public string MetricValue
        {
            get
            {
                CheckLoad();
                return _AHCD;
            }
            set
            {
                if (_AHCD != value)
                {
                    _AHCD = value;
                    NotifyPropertyChanged(() => MetricValue);
                }
            }
        }

        #region Методы для работы с restами

        /// <summary>
        /// Остаток на счету (замена GetRest)
        /// </summary>
        public ISum Rest
        {
            // The first read computes the real rest for the current value date through AccountRest
            // and caches it.
            get
            {
                if (_rest == null)
                {
                    _rest = AccountRest(AccountRestTypes.Real);
                }

                return _rest;
            }
        }

        /// <summary>
        /// Процентная ставка по счёту
        /// </summary>
        public decimal? Interest
        {
            // Runs INTEREST.RATE for this account ID through a provider from the pool. The reader
            // is disposed by using, and only a non-null first column is stored.
            get
            {
                if (!_interest.HasValue)
                {
                    RBaseCommand cmd = new RBaseCommand(_interest_SQL);
                    cmd.Parameters.Add("ACNC", ID);
                    using (IDataReader reader = REnvironment.Current.SaveProviderPool.GetProvider().ExecuteReader(cmd.SQL, cmd.Parameters))
                    {
                        if (reader.Read() && reader[0] != DBNull.Value)
                        {
                            decimal rate = Convert.ToDecimal(reader[0]);
                            _interest = rate;
                        }
                    }
                }
                return _interest;
            }
        }

        /// <summary>
        /// Получить остаток по счёту в указанной валюте на указанную дату
        /// </summary>
        /// <param name="date"></param>
        /// <param name="curc"></param>
        /// <returns></returns>
        public RSum GetArestSumm(DateTime date, ICurrency curc)
        {
            // The adapter computes the amount for the given date and currency, and its ArestSumm
            // is returned. Both catch blocks pass the exception on to the caller, and the opened
            // provider is disposed on exit either way.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    RGetAccountArestAdapter execute = new RGetAccountArestAdapter(this, date, curc);
                    execute.Execute();
                    return execute.ArestSumm;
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
        /// Проставить флаг текущей обработки файла
        /// </summary>
        /// <param name="p_objProvider"></param>
        public void AccessTagValueSet(IRSaveProvider p_objProvider)
        {
            // Runs the adapter on the caller-supplied provider rather than on one from the pool.
            RSetAccessTagValueAdapter exec = new RSetAccessTagValueAdapter(this);
            exec.Execute(p_objProvider);
        }

        /// <summary>
        /// Рассчитать AccessTag
        /// </summary>
        public int? AccessTagValueCalc(IRSaveProvider p_objProvider)
        {
            // Runs on the caller's provider and returns the AccessTag the adapter holds after
            // execution.
            RCalcAccessTagValueAdapter exec = new RCalcAccessTagValueAdapter(this);
            exec.Execute(p_objProvider);
            return exec.AccessTag;
        }

        /// <summary>
        /// Получить остаток на счету
        /// </summary>
        /// <param name="accountRestType"></param>
        /// <param name="accountRestDate"></param>
        /// <param name="nRes"></param>
        /// <returns></returns>
        public ISum AccountRest(AccountRestTypes accountRestType, DateTime? accountRestDate, decimal? nRes)
        {
            // Chooses between three outcomes. With no ValueDate the rest is zero. With a ValueDate
            // and a request for that date in the account currency, the rest is computed locally
            // from DSCT and CSCT. In every other case it is queried from the database.
            ISum result;

            string sRestType;
            // Maps the enum to the one-letter code the SQL function expects: Input "I", Output
            // "O", Real "R". Any other value sends an empty string.
            switch (accountRestType)
            {
                case AccountRestTypes.Input:
                    sRestType = "I";
                    break;

                case AccountRestTypes.Output:
                    sRestType = "O";
                    break;

                case AccountRestTypes.Real:
                    sRestType = "R";
                    break;

                default:
                    sRestType = string.Empty;
                    break;
            }

            // Without a value date no query runs, and the rest is zero in the currency selected by
            // nRes.
            if (ValueDate.HasValue)
            {
                // Local path, taken when nRes is not 1 (null counts as not 1) and the date is
                // absent or equals ValueDate (a full DateTime comparison, time included). The sign
                // is +1 for passive accounts and -1 otherwise. Input = sign × DSCT; every other
                // type = sign × (DSCT + CSCT). Example: a passive account with DSCT 100 and CSCT
                // 50 gives Input 100 and Real 150; an active one gives -100 and -150.
                if (nRes != 1 && (!accountRestDate.HasValue || accountRestDate == ValueDate))
                {
                    if (accountRestType == AccountRestTypes.Input)
                    {
                        result = new RSum(Currency, (IsPassiv ? 1 : -1) * (decimal)(DSCT ?? 0));
                    }
                    else
                    {
                        result = new RSum(Currency, (IsPassiv ? 1 : -1) * ((decimal)(DSCT ?? 0) + (decimal)(CSCT ?? 0)));
                    }
                }
                else
                {
                    // Query path. nRes 1 selects the AccountRestR variants and also binds
                    // ValueDate; any other nRes selects AccountRest. Each uses the short SQL when
                    // no date is given.
                    RBaseCommand cmd;
                    if (nRes == 1)
                    {
                        if (accountRestDate.HasValue)
                        {
                            cmd = new RBaseCommand(sAccountRestSQLNres);
                        }
                        else
                        {
                            cmd = new RBaseCommand(sAccountRestSQLNresShort);
                        }
                        cmd.Parameters.Add("adValdDate", ValueDate);
                    }
                    else
                    {
                        if (accountRestDate.HasValue)
                        {
                            cmd = new RBaseCommand(sAccountRestSQL);
                        }
                        else
                        {
                            cmd = new RBaseCommand(sAccountRestSqlShort);
                        }
                    }

                    // Parameters are bound by name. The date is bound only when it is given,
                    // because the short SQL has no placeholder for it, and it is passed with the
                    // time stripped.
                    cmd.Parameters.Add("anAccId", ID);
                    cmd.Parameters.Add("anAccAcpr", AccountProperties);
                    cmd.Parameters.Add("asRestType", sRestType);
                    if (accountRestDate.HasValue)
                    {
                        cmd.Parameters.Add("adRestDate", accountRestDate.Value.Date);
                    }

                    // Uses a pooled provider for this one reader. No row or a database null yields
                    // a zero sum.
                    using (IDataReader reader = REnvironment.Current.SaveProviderPool.GetProvider().ExecuteReader(cmd.SQL, cmd.Parameters))
                    {
                        if (reader.Read() && reader[0] != DBNull.Value)
                        {
                            decimal rate = Convert.ToDecimal(reader[0]);
                            // The sum's currency follows nRes: the resident currency for 1, the
                            // account currency otherwise.
                            result = new RSum((nRes == 1 && nRes != null) ? RCurrency.ResidentCurrency : Currency, rate);
                        }
                        else
                        {
                            result = new RSum((nRes == 1 && nRes != null) ? RCurrency.ResidentCurrency : Currency, 0);
                        }
                    }
                }
            }
            else
            {
                result = new RSum((nRes == 1 && nRes != null) ? RCurrency.ResidentCurrency : Currency, 0);
            }

            return result;
        }

        /// <summary>
        /// Получить остаток на счету
        /// </summary>
        /// <param name="accountRestType"></param>
        /// <returns></returns>
        public ISum AccountRest(AccountRestTypes accountRestType)
        {
            // The convenience overloads pass nRes 0, which selects the account-currency view and
            // allows the local path.
            return AccountRest(accountRestType, null, 0);
        }

        /// <summary>
        /// Получить остаток на счету
        /// </summary>
        /// <param name="accountRestType"></param>
        /// <param name="accountRestDate"></param>
        /// <returns></returns>
        public ISum AccountRest(AccountRestTypes accountRestType, DateTime? accountRestDate)
        {
            return AccountRest(accountRestType, accountRestDate, 0);
        }

        #endregion

        #region Методы для работы с оборотками

        /// <summary>
        /// Получить оборот по счёту
        /// </summary>
        /// <param name="accountTurnType"></param>
        /// <param name="accountTurnStartDate"></param>
        /// <param name="accountTurnEndDate"></param>
        /// <returns></returns>
        public ISum AccountTurn(AccountTurnTypes accountTurnType, DateTime? accountTurnStartDate, DateTime? accountTurnEndDate)
        {
            // Unlike AccountRest, this method has no value-date shortcut and always queries. The
            // turnover type becomes a short code, both dates are passed without their time or as
            // null, and the result is in the account currency, with no row or a database null
            // giving 0.
            ISum result;

            string sTurnType;
            switch (accountTurnType)
            {
                case AccountTurnTypes.Debit:
                    sTurnType = "D";
                    break;

                case AccountTurnTypes.Credit:
                    sTurnType = "C";
                    break;

                case AccountTurnTypes.DebitResidentCurrency:
                    sTurnType = "DR";
                    break;

                case AccountTurnTypes.CreditResidentCurrency:
                    sTurnType = "DC";
                    break;

                case AccountTurnTypes.DebitTotal:
                    sTurnType = "DC";
                    break;

                case AccountTurnTypes.DebitResidentCurrencyTotal:
                    sTurnType = "DCR";
                    break;

                default:
                    sTurnType = string.Empty;
                    break;
            }

            // Named parameters are added in SQL order, and every placeholder is always bound, even
            // when the bound value is null.
            RBaseCommand cmd = new RBaseCommand(sAccountTurnSQL);
            cmd.Parameters.Add("anAccId", ID);
            cmd.Parameters.Add("asTurnType", sTurnType);
            if (accountTurnStartDate.HasValue)
            {
                cmd.Parameters.Add("adTurnDate1", accountTurnStartDate.Value.Date);
            }
            else
            {
                cmd.Parameters.Add("adTurnDate1", null);
            }
            if (accountTurnEndDate.HasValue)
            {
                cmd.Parameters.Add("adTurnDate2", accountTurnEndDate.Value.Date);
            }
            else
            {
                cmd.Parameters.Add("adTurnDate2", null);
            }

            using (IDataReader reader = REnvironment.Current.SaveProviderPool.GetProvider().ExecuteReader(cmd.SQL, cmd.Parameters))
            {
                if (reader.Read() && reader[0] != DBNull.Value)
                {
                    decimal rate = Convert.ToDecimal(reader[0]);
                    result = new RSum(Currency, rate);
                }
                else
                {
                    result = new RSum(Currency, 0);
                }
            }

            return result;
        }

        #endregion

        #region Методы

        /// <summary>
        /// Delegates with no template, so the service falls back to its own numbering without
        /// ACCTEMPL.
        /// </summary>
        private string _generateAccountNumber(IRSaveProvider pConnection = null)
        {
            return _generateAccountNumber((string)null, pConnection);
        }

        /// <summary>
        /// Builds the make-number service from a snapshot of the current properties, adding the
        /// template only when one is given. The service runs on the supplied connection, or on its
        /// own when that is null, and the generated number comes back through the InputOutput ACCN
        /// parameter. The account's Name is not updated here.
        /// </summary>
        private string _generateAccountNumber(string AccountNumberTemplate = null, IRSaveProvider pConnection = null)
        {
            RAccountMakeNumberService execute;
            if (string.IsNullOrEmpty(AccountNumberTemplate))
            {
                execute = new RAccountMakeNumberService(this);
            }
            else
            {
                execute = new RAccountMakeNumberService(this, AccountNumberTemplate);
            }

            if (pConnection == null)
            {
                execute.Execute();
            }
            else
            {
                execute.Execute(pConnection);
            }

            return execute.ACCN;
        }

        /// <summary>
        /// Генерация счета на основе формул
        /// </summary>
        /// <param name="pConnection">Транзакционный провайдер</param>
        /// <returns></returns>
        public string GenerateAccountNumberNew(IRSaveProvider pConnection)
        {
            // Reports errors into the connection's collection instead of throwing. A missing
            // template or BIK stops early and returns the current Name. Otherwise the parameters
            // are checked and loaded, the number is built from the template when Name is empty (or
            // Name is used as is), and the control key is then recomputed.
            string result = "";
            // pConnection must not be null; its ErrorCollection receives every error this method
            // records.
            IErrorCollection errorCollection = pConnection.ErrorCollection;

            if (string.IsNullOrEmpty(AccountType.AccountNumberTemplate))
            {
                RError e = new RError("TEXT", "Не задан шаблон счёта");
                errorCollection.Add(e);
                return Name;
            }

            if (SettlementBank == null || string.IsNullOrEmpty(SettlementBank.BIK))
            {
                RError e = new RError(c_sErrCode_NoBIK, SettlementBank.ID.ToString());
                errorCollection.Add(e);
                return Name;
            }

            try
            {
                IErrorCollection checkErrors;
                // The check service writes its output parameters back into this account, so the
                // template parameters below see the values as returned by the check.
                CheckLoadParam(out checkErrors);
                errorCollection.AddRange(checkErrors as RErrorCollection);

                // An existing Name skips template interpretation but still goes through key
                // generation below, so its ninth character is recomputed.
                if (string.IsNullOrEmpty(Name))
                {
                    RTemplate template = new RTemplate();
                    template.Template = AccountType.AccountNumberTemplate;

                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("ACGN", ACGN.ToString());
                    parameters.Add("MBID", OwnerId.HasValue ? OwnerId.ToString() : "");
                    parameters.Add("CLSN", CLSN.HasValue ? CLSN.ToString() : "");
                    parameters.Add("AHCD", MetricValue ?? "");
                    parameters.Add("BACC", BalanceAccountNumber ?? "");
                    parameters.Add("ACRC", curc.ToString());
                    parameters.Add("MBST", OwnerTypeID.HasValue ? OwnerTypeID.ToString() : "");
                    parameters.Add("ACNC", ID.ToString());
                    parameters.Add("OWID", OwnerDepartmentID.HasValue ? OwnerDepartmentID.ToString() : "");
                    parameters.Add("ACTG", AccountType != null && AccountType is IAccountType ? (AccountType as IAccountType).CategoryCode.ToString() : "");
                    // OBJ_ID is added only when the raw owner type is 101. The other parameters
                    // are always present, with an empty string for missing values.
                    if (_MBST.HasValue && _MBST == 101)
                    {
                        parameters.Add("OBJ_ID", _MBID.ToString());
                    }
                    parameters.Add("IESB", _IESB);

                    // The template is interpreted against the environment's operation date, and
                    // the assignment's Value becomes the raw number.
                    IAssignment assignment = template.Interpret(REnvironment.Current.OperDate, parameters);

                    result = assignment.Value;
                }
                else
                {
                    result = Name;
                }

                // The key step replaces the ninth character with a check value computed from the
                // number and the settlement bank's BIK.
                result = GenerateAccountKey(result, SettlementBank.BIK, AccountLocationType.OpenedInBank);
            }
            catch (RGeneralException ex)
            {
                // On failure, result keeps whatever was assigned before the throw: an empty string
                // if the failure came before interpretation, or the template value without a key
                // if key generation failed.
                errorCollection.AddRange(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                RError error = new RError("TEXT", ex.Message);
                errorCollection.Add(error);
            }

            return result;
        }

        /// <summary>
        /// An empty template is the only case that throws. Other failures are collected into
        /// errorCollection and, when a connection is given, also appended to its collection. The
        /// result is an empty string on failure.
        /// </summary>
        public virtual string GenerateAccountNumber(string AccountNumberTemplate, IRSaveProvider pConnection, out IErrorCollection errorCollection)
        {
            string result = "";
            errorCollection = new RErrorCollection();

            if (string.IsNullOrEmpty(AccountNumberTemplate))
            {
                throw new RGeneralException("Не настроен шаблон счета");
            }

            try
            {
                result = _generateAccountNumber(AccountNumberTemplate, pConnection);
            }
            catch (RGeneralException ex)
            {
                errorCollection.AddRange(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                RError error = new RError("TEXT", ex.Message);
                errorCollection.Add(error);
            }

            // errorCollection is declared as the interface, so it is cast back to read IsEmpty
            // before being copied into the connection's collection.
            var bEC = errorCollection as RErrorCollection;

            if (pConnection != null && bEC != null && !bEC.IsEmpty)
            {
                pConnection.ErrorCollection.AddRange(bEC);
            }

            return result;
        }

        /// <summary>
        /// Checks that the account type has a template, but calls the service without a template
        /// argument, so ACCTEMPL stays unset. Error handling matches the other overload, with
        /// errors collected and copied into the connection's collection.
        /// </summary>
        public virtual string GenerateAccountNumber(IRSaveProvider pConnection, out RErrorCollection errorCollection)
        {
            string result = "";
            errorCollection = new RErrorCollection();

            if (string.IsNullOrEmpty(AccountType.AccountNumberTemplate))
            {
                throw new RGeneralException("Не настроен шаблон счета");
            }

            try
            {
                result = _generateAccountNumber(pConnection);
            }
            catch (RGeneralException ex)
            {
                errorCollection.AddRange(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                RError error = new RError("TEXT", ex.Message);
                errorCollection.Add(error);
            }

            if (pConnection != null && !errorCollection.IsEmpty)
            {
                pConnection.ErrorCollection.AddRange(errorCollection);
            }

            return result;
        }

        /// <summary>
        /// The ninth character (index 8) is the key position: it is set to '0' before the key is
        /// computed and then replaced with the generator's result. Example: "12345678X12345678901"
        /// goes to the generator as "123456780…" and comes back as "12345678" + key +
        /// "12345678901". With eight or fewer characters the zeroing is skipped and the final
        /// Substring(9) throws, so callers must pass at least nine characters.
        /// </summary>
        public string GenerateAccountKey(string sAccountNumber, string sBIK, AccountLocationType accountLoacationType)
        {
            if (sAccountNumber.Length > 8)
            {
                sAccountNumber = sAccountNumber.Substring(0, 8) + "0" + sAccountNumber.Substring(9);
            }

            AccountKeyGenerator execute = new AccountKeyGenerator(sAccountNumber, sBIK, accountLoacationType);

            execute.Execute();
            string result = sAccountNumber.Substring(0, 8) + execute.Result.ToString() + sAccountNumber.Substring(9);

            return result;
        }

        /// <summary>
        /// Works on the current Name and SettlementBank. An empty BIK returns an empty string with
        /// the no-BIK error, and an empty key result adds the generation-failed error.
        /// errorCollection is always a fresh collection.
        /// </summary>
        public string GenerateAccountKey(out RErrorCollection errorCollection)
        {
            errorCollection = new RErrorCollection();

            if (string.IsNullOrEmpty(SettlementBank.BIK))
            {
                RError error = new RError(c_sErrCode_NoBIK, SettlementBank.ID.ToString());

                errorCollection.Add(error);

                return string.Empty;
            }

            string result = GenerateAccountKey(Name, SettlementBank.BIK, AccountLocationType.OpenedInBank);

            if (string.IsNullOrEmpty(result))
            {
                RError error = new RError(c_sErrCode_GenerateFailed, string.Format("{0}^{1}^{2}^{3}", Name, AccountType.ID, SettlementBank.BIK, SettlementBank.ID));

                errorCollection.Add(error);
            }

            return result;
        }

        /// <summary>
        /// Runs the check-and-load procedure, whose execution writes every returned parameter back
        /// onto this account. Failures of any exception type are collected rather than thrown, so
        /// callers must inspect errorCollection.
        /// </summary>
        public void CheckLoadParam(out IErrorCollection errorCollection)
        {
            errorCollection = new RErrorCollection();
            RAccountCheckLoadService execute = new RAccountCheckLoadService(this);
            try
            {
                execute.Execute();
            }
            catch (RGeneralException ex)
            {
                errorCollection.AddRange(ex.ErrorCollection);
            }
            catch (Exception ex)
            {
                RError error = new RError("TEXT", ex.Message);
                errorCollection.Add(error);
            }
        }

        /// <summary>
        /// Keeps at most the first five characters: "ABCDEFG" becomes "ABCDE". symbol must not be
        /// null.
        /// </summary>
        public void SetIncomeExpenseSymbol(string symbol)
        {
            if (symbol.Length > 5)
            {
                _IESB = symbol.Substring(0, 5);
            }
            else
            {
                _IESB = symbol;
            }
        }

        /// <summary>
        /// Функция предназначена для получения схем тарифа, применяемых к документу в определенном типе сообщения
        /// </summary>
        /// <param name="tspc">Тип операции</param>
        /// <param name="date">Дата проводки документа</param>
        /// <returns>Схема тарифа</returns>
        public IShema GetTariffScheme(decimal tspc, DateTime date)
        {
            // The adapter looks up the tariff scheme for operation type tspc on the given date.
            // Exceptions propagate to the caller after the pooled provider is disposed.
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                try
                {
                    RGetAccounTariffSchemeAdapter execute = new RGetAccounTariffSchemeAdapter(this, tspc, date);
                    execute.Execute();
                    return execute.TariffShema;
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
        /// Missing data (RDBNotFoundException) returns the shared EmptyIncompleteTurns instead of
        /// throwing; other exceptions propagate.
        /// </summary>
        public RIncompleteTurns GetIncompleteTurns(DateTime? date)
        {
            RIncompleteTurns turns = null;

            try
            {
                turns = new RIncompleteTurns(ID, date);

                turns.Load();
            }
            catch (RDBNotFoundException)
            {
                turns = RIncompleteTurns.EmptyIncompleteTurns;
            }

            return turns;
        }

        /// <summary>
        /// Persists officer changes as object links only, without saving the account itself. Each
        /// user in Users is compared with the snapshot by ID: flagged users lose their links,
        /// unknown users gain one, and unchanged users are left alone. The whole link collection is
        /// then saved on the given provider.
        /// </summary>
        public void SaveObjectLinksOnly(IRSaveProvider provider)
        {
            // The link member is resolved from d_responseOfficerLinkID as it stands at the time of
            // the call.
            RTypicalLinkMember typicalLinkMember = RBusinessObjectFactory.Current.GetObject(d_responseOfficerLinkID, typeof(RTypicalLinkMember)) as RTypicalLinkMember;
            // Enumerating Users builds col_users and col_initialUsers on first access, so the
            // snapshot exists before the inner loop reads it.
            foreach (IUser u in Users)
            {
                bool exists = false;
                bool deleted = u.Deleted;

                // A user counts as existing when it is in the snapshot and not flagged. A flagged
                // user stays deleted whether or not it is in the snapshot.
                foreach (IUser initialUser in col_initialUsers)
                {
                    if (u.ID == initialUser.ID)
                    {
                        if (u.Deleted)
                        {
                            deleted = true;
                        }
                        else
                        {
                            exists = true;
                        }
                    }
                }

                // Deletion consumes the flag by setting u.Deleted back to false. It then marks as
                // deleted every active link of typical link 182 whose member is this user, and the
                // Save below persists those deletions.
                if (deleted)
                {
                    u.Deleted = false;
                    decimal _id = u.ID;
                    var links = from entry in ObjectLinkCollection
                                where entry.TypicalLinkMember.TypicalLink.ID == (decimal)182 &&
                                      entry.ApplicationState == RTypicalLinkMemberState.Active &&
                                      entry.Member.ID == _id
                                select entry;

                    foreach (IObjectLink ol in links)
                    {
                        ol.Deleted = true;
                    }
                }
                else
                {
                    // Users missing from the snapshot and not deleted get a new active link, with
                    // the provider's script user as author, and have their New flag cleared.
                    if (!deleted && !exists)
                    {
                        u.New = false;

                        RObjectLink ol = new RObjectLink();
                        ol.Create(typicalLinkMember, this, new RTypicalLinkRole(), u, new RTypicalLinkRole(), null, null, provider.ScriptState.User, string.Empty, RTypicalLinkMemberState.Active);

                        ObjectLinkCollection.Add(ol);
                    }
                }
            }

            // All link changes are saved in one call on the supplied provider.
            ObjectLinkCollection.Save(provider);
        }

        /// <summary>
        /// Deletion is a state change: the state becomes ToDelete, the base deletion logic runs,
        /// and the account is then saved, so the new state reaches the database through the save
        /// procedure.
        /// </summary>
        protected override void VirtDelete(IRSaveProvider provider)
        {
            ApplicationState = AccountState.ToDelete;
            base.VirtDelete(provider);
            VirtSave(provider);
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            base.VirtSave(pConnection);
        }

        /// <summary>
        /// Adds per-property checks on top of the base ones: AccountType and Currency must be set.
        /// The value is cast to the concrete RAccountType or RCurrency, so an implementation of
        /// another class counts as missing.
        /// </summary>
        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            IErrorCollection errorCollection = base.VirtCheckValue(propName, propValue);

            switch (propName)
            {
                case "AccountType":
                    RAccountType accountType = propValue as RAccountType;
                    if (accountType == null || accountType == RAccountType.Empty)
                    {
                        RError error = new RError("TEXT", "Необходимо задать групповое имя счёта.");
                        errorCollection.Add(error);
                    }
                    break;

                case "Currency":
                    RCurrency currency = propValue as RCurrency;
                    if (currency == null || currency == RCurrency.Empty)
                    {
                        RError error = new RError("TEXT", "Необходимо задать валюту счёта.");
                        errorCollection.Add(error);
                    }
                    break;
            }

            return errorCollection;
        }

        /// <summary>
        /// Returns the base class's after-saving validation result for the given provider.
        /// </summary>
        public IErrorCollection ValidateBeforeSaving(IRSaveProvider provider)
        {
            return base.VirtValidateAfterSaving(provider);
        }

        /// <summary>
        /// Проведение валидации данных
        /// </summary>
        /// <returns>Возвращает ошибки валидации</returns>
        public IErrorCollection Validate(IRSaveProvider provider)
        {
            // Combines base.Validate with three required-field checks (group type, currency and
            // number) and reports all failures together.
            IErrorCollection errorCollection = base.Validate();

            if (AccountType == null || AccountType == RAccountType.Empty)
            {
                RError e = new RError("TEXT", "Не задано групповое имя счета");
                errorCollection.Add(e);
            }

            if (Currency == null || Currency == RCurrency.Empty)
            {
                RError error = new RError("TEXT", "Не задана валюта счета");
                errorCollection.Add(error);
            }

            if (string.IsNullOrEmpty(Name))
            {
                RError error = new RError("TEXT", "Не задан номер счета");
                errorCollection.Add(error);
            }

            return errorCollection;
        }

        /// <summary>
        /// Reused between calls; GetAccountService refreshes its fields each time.
        /// </summary>
        private RAccountService m_AccountService;

        /// <summary>
        /// The service is created once, using the operation date at the time of that first call.
        /// Its fields are then overwritten from the account on every call, so each call returns the
        /// same instance holding current values.
        /// </summary>
        public RAccountService GetAccountService()
        {
            if (m_AccountService == null)
            {
                m_AccountService = new RAccountService(REnvironment.Current.OperDate);
            }

            // Most values come from the backing fields, which skips the lazy load their properties
            // perform. _ACGN, AccountProperties and ApplicationStateID are read through getters
            // instead.
            m_AccountService.dCLDT = _CLDT;
            m_AccountService.dSTCD = _STCD;
            m_AccountService.nACGN = _ACGN;
            m_AccountService.nACNC = ID;
            m_AccountService.nACPR = AccountProperties;
            m_AccountService.nACRC = _ACRC;
            m_AccountService.nACST = ApplicationStateID;
            m_AccountService.nAGID = _AGID;
            m_AccountService.nCEID = _CEID;
            m_AccountService.nCLSN = _CLSN;
            try
            {
                // The double? is boxed for Convert: null becomes 0, and an out-of-range value or
                // NaN becomes null through the OverflowException catch. DSCT below is handled the
                // same way.
                m_AccountService.nCSCT = Convert.ToDecimal(_CSCT);
            }
            catch (OverflowException)
            {
                m_AccountService.nCSCT = null;
            }
            try
            {
                m_AccountService.nDSCT = Convert.ToDecimal(_DSCT);
            }
            catch (OverflowException)
            {
                m_AccountService.nDSCT = null;
            }
            m_AccountService.nMBID = _MBID;
            m_AccountService.nMBST = _MBST;
            m_AccountService.nOEID = _OEID;
            m_AccountService.nOWID = _OWID;
            m_AccountService.nPHID = _PHID;
            m_AccountService.nSANM = _SANM;
            m_AccountService.nSBCD = _SBCD;
            m_AccountService.nSEID = _SEID;
            m_AccountService.nTAGO = _TAGO;
            m_AccountService.sATYP = _ATYP;
            m_AccountService.sBACC = _BACC;
            m_AccountService.sBLV1 = _BLV1;
            m_AccountService.sCOAC = _COAC;
            m_AccountService.SetACCN(Name);

            return m_AccountService;
        }

        /// <summary>
        /// Looks up the ID by number and state (Actual by default), using its own pooled provider
        /// for the adapter.
        /// </summary>
        public static decimal? GetAccountIDByName(string p_sAccountName, AccountState p_nAssountState = AccountState.Actual)
        {
            decimal? accsId;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RGetAccountByNameAdapter execute = new RGetAccountByNameAdapter(p_sAccountName, p_nAssountState);

                execute.Execute(provider);

                accsId = execute.Id;
            }
            return accsId;
        }

        /// <summary>
        /// The same lookup by number, resolved as of an active date.
        /// </summary>
        public static decimal? GetAccountIDByName(string p_sAccountName, DateTime p_dtActiveDate)
        {
            decimal? accsId;
            using (IRSaveProvider provider = REnvironment.Current.SaveProviderPool.GetProvider())
            {
                RGetAccountByNameAdapter2 execute = new RGetAccountByNameAdapter2(p_sAccountName, p_dtActiveDate);

                execute.Execute(provider);

                accsId = execute.Id;
            }
            return accsId;
        }

        /// <summary>
        /// A null ID gives null. Otherwise the factory object is loaded at once, so load errors
        /// surface here.
        /// </summary>
        public static RAccount GetAccount(decimal? p_nID)
        {
            RAccount result = null;

            if (p_nID != null)
            {
                result = RBusinessObjectFactory.Current.GetObject(p_nID, typeof(RAccount)) as RAccount;
                result.Load();
            }

            return result;
        }

        /// <summary>
        /// Chains number → ID → loaded account; a null ID from the lookup yields null.
        /// </summary>
        public static RAccount GetAccount(string p_sAccountNumber)
        {
            return GetAccount(GetAccountIDByName(p_sAccountNumber));
        }

        public static RAccount GetAccount(string p_sAccountNumber, DateTime p_dtActiveDate)
        {
            return GetAccount(GetAccountIDByName(p_sAccountNumber, p_dtActiveDate));
        }

        /// <summary>
        /// Validates the key digit of a number against the BIK; the flag tells the service whether
        /// the number belongs to a bank.
        /// </summary>
        public static bool CheckAccountKey(string p_sAccountNumber, string p_sBIK, bool p_bIsBankAccount)
        {
            RCheckAccountKeyService execute = new RCheckAccountKeyService(p_sAccountNumber, p_sBIK, p_bIsBankAccount);

            execute.Execute();

            return execute.IsOk;
        }


        /// <summary>
        /// Unlike the static constructor, no default of 20 is applied: an absent setting gives
        /// null, and that result is cached by the flag. int.Parse throws on a non-numeric Name
        /// before the flag is set, so the next read tries again.
        /// </summary>
        public static int? ResidentAccountNumberLength
        {
            get
            {
                if (!initResidentAccountNumberLength)
                {
                    IStandardCollectionItem item = RUserCollectionPull.GetUserCollection(RUserCollectionTypes.AccLength).FirstOrDefault();
                    if (item != null)
                    {
                        residentAccountNumberLength = int.Parse(item.Name);
                    }
                    initResidentAccountNumberLength = true;
                }

                return residentAccountNumberLength;
            }
        }

        /// <summary>
        /// The explicit interface member forwards to the base Name, so the interface and the class
        /// read and write the same value.
        /// </summary>
        string IBaseAccount.Name
        {
            get
            {
                return base.Name;
            }
            set
            {
                base.Name = value;
            }
        }

        #endregion

        #region пользователи

        /// <summary>
        /// Built on first access from the account's officer links; later reads return the same
        /// list.
        /// </summary>
        public RUsers Users
        {
            get
            {
                if (col_users == null)
                {
                    pr_getUsersFromLink();
                }
                return col_users;
            }
        }

        /// <summary>
        /// Fills both the editable list and the snapshot from active links of the Account_Officer
        /// typical link whose member ID is 346. If that typical link is not found, both lists stay
        /// empty.
        /// </summary>
        private void pr_getUsersFromLink()
        {
            col_users = new RUsers();
            col_initialUsers = new RUsers();

            ITypicalLink objOfficerTypicalLink = RTypicalLinkCollectionPull.TypicalLinkCollection.FindByID(StandardTypicalLink.Account_Officer);


            // The ID is set before checking that the typical link exists, so SaveObjectLinksOnly
            // has a member ID even when no officer link type is configured.
            d_responseOfficerLinkID = 346;
            if (objOfficerTypicalLink != null)
            {
                IObjectLinkCollection objLinks;

                objLinks = new RObjectLinkCollection(
                        from entry in ObjectLinkCollection
                        where entry.TypicalLinkMember.TypicalLink.ID == objOfficerTypicalLink.ID &&
                              entry.ApplicationState == RTypicalLinkMemberState.Active &&
                              entry.TypicalLinkMember.ID == 346
                        select entry);

                foreach (RObjectLink bor in objLinks)
                {
                    var item = bor.Member as RUser;
                    // Only RUser members of UserType User are added. The same instance goes into
                    // both lists, so flags set on users through Users are visible when
                    // SaveObjectLinksOnly walks the snapshot.
                    if (item != null && item.UserType == RUserType.User)
                    {
                        col_initialUsers.Add(item);
                        col_users.Add(item);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Plain flag with no side effects.
        /// </summary>
        public bool IsCreateNewIfLoadFail
        {
            get
            {
                return bCreateNewIfLoadFail;
            }
            set
            {
                bCreateNewIfLoadFail = value;
            }
        }

        /// <summary>
        /// Группа потребителей (GRPA_ID)
        /// </summary>
        [RSavedProperty("N67AGID", "p_nAGID")]
        protected decimal? AGID
        {
            // Protected persisted field. It is copied into both nested services and into
            // GetAccountService.
            get
            {
                CheckLoad();
                return _AGID;
            }
            set
            {
                if (!Nullable.Equals(_AGID, value))
                {
                    _AGID = value;
                    NotifyPropertyChanged(() => AGID);
                }
            }
        }

        /// <summary>
        /// Групповое имя счета ЦБ-шный
        /// </summary>
        [RSavedProperty("N67ATYP", "p_sATYP")]
        protected string ATYP
        {
            // Protected text code. Changes also raise AccountCbType, which is derived from it.
            get
            {
                CheckLoad();
                return _ATYP;
            }
            set
            {
                if (_ATYP != value)
                {
                    _ATYP = value;
                    NotifyPropertyChanged(() => ATYP);
                    NotifyPropertyChanged(() => AccountCbType);
                }
            }
        }

        public IStandardCollectionItem AccountCbType
        {
            // Parses ATYP as an int and looks it up in the AccountingPlanAccountType collection;
            // an empty or non-numeric code gives null. The setter writes an empty string for null,
            // and the item's ID as text otherwise.
            get
            {
                RStandardCollectionItem item = null;
                int type;
                if (!string.IsNullOrEmpty(ATYP) && int.TryParse(ATYP, out type))
                {
                    item = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.AccountingPlanAccountType).FindByID(type);
                }
                return item;
            }
            set
            {
                if (value == null)
                {
                    ATYP = string.Empty;
                }
                else
                {
                    ATYP = value.ID.ToString();
                }
            }
        }



        #region Обязательные счета
        /// <summary>
        /// Является ли счет счетом подразделения
        /// </summary>
        public bool IsDepartmentAccount
        {
            // A null owner type counts as 0 and gives false. The result is true for 100, 110, 120
            // and for 130 through 138 inclusive, so 135 is true and 139 is false. The AccountType
            // setter uses it to decide whether to copy the type's MemberType.
            get
            {
                decimal ownerType = OwnerTypeID.HasValue ? OwnerTypeID.Value : 0;
                return ownerType == 100 ||
                       ownerType == 110 ||
                       ownerType == 120 ||
                       (ownerType >= 130 && ownerType <= 138);
            }
        }
        #endregion

        [RSavedProperty("N67STEX", "p_sSTEX")]
        public string ExtendProperties
        {
            get
            {
                CheckLoad();
                return sExtendProperties;
            }
            // The setter is private. The parsed XML and the periodicity list are reset so both are
            // rebuilt from the new text on the next read.
            private set
            {
                sExtendProperties = value;
                xmlExtendProperties = null;
                SelectedPeriodicityStatementsList = null;
                NotifyPropertyChanged(() => ExtendProperties);
                NotifyPropertyChanged(() => ExtendPropertiesXML);
            }
        }

        public XmlDocument ExtendPropertiesXML
        {
            get
            {
                // Parses lazily, with XmlResolver null so external resources referenced by the
                // text are not fetched. Empty text gives a document with no root, which the list
                // builders treat as having no entries. LoadXml throws on malformed text.
                if (xmlExtendProperties == null)
                {
                    xmlExtendProperties = new XmlDocument();
                    xmlExtendProperties.XmlResolver = null;
                    if (!string.IsNullOrEmpty(ExtendProperties))
                    {
                        xmlExtendProperties.LoadXml(ExtendProperties);
                    }
                }

                return xmlExtendProperties;
            }
            // Stores the document's InnerXml as the text; null clears it. The periodicity list is
            // reset so it reflects the new document.
            set
            {
                xmlExtendProperties = value;
                if (xmlExtendProperties == null)
                {
                    sExtendProperties = null;
                }
                else
                {
                    sExtendProperties = xmlExtendProperties.InnerXml;
                }
                SelectedPeriodicityStatementsList = null;
                NotifyPropertyChanged(() => ExtendPropertiesXML);
                NotifyPropertyChanged(() => ExtendProperties);
            }
        }

        /// <summary>
        /// One entry per PeriodicityStatements item, checked only when its node text is exactly
        /// "true", and sorted by name.
        /// </summary>
        public ObservableCollection<NamedValue> SelectedPeriodicityStatementsList
        {
            get
            {
                if (objPeriodicityStatementsList == null)
                {
                    List<NamedValue> entries = new List<NamedValue>();
                    objPeriodicityStatementsList = new ObservableCollection<NamedValue>();

                    XmlElement root = ExtendPropertiesXML.DocumentElement;
                    RStandardCollectionItem statesItem = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BusinessObjectExtendPropertyStructure).FindByID(156);
                    if (statesItem != null && root != null)
                    {
                        foreach (RStandardCollectionItem periodicityStatementItem in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodicityStatements))
                        {
                            // The node path is "/root/{section StringID}/{item StringID}", with
                            // the section taken from structure item 156. A missing section item or
                            // a missing root leaves the list empty.
                            XmlNode statesNode = root.SelectSingleNode("/root/" + statesItem.StringID + "/" + periodicityStatementItem.StringID);
                            NamedValue state;
                            if (statesNode != null && statesNode.InnerText == "true")
                            {
                                state = new NamedValue(true, periodicityStatementItem.Name);
                            }
                            else
                            {
                                state = new NamedValue(false, periodicityStatementItem.Name);
                            }
                            // Each entry is subscribed as it is created, so any change to its
                            // Value is written back into the XML.
                            state.PropertyChanged += PeriodicityStatementsReference_PropertyChanged;
                            entries.Add(state);
                        }
                    }
                    objPeriodicityStatementsList = new ObservableCollection<NamedValue>(entries.OrderBy(entry => entry.Name));
                    objPeriodicityStatementsList.CollectionChanged += PeriodicityStatements_CollectionChanged;
                }

                return objPeriodicityStatementsList;
            }
            // Unsubscribes from the old list and its entries before subscribing to the new ones.
            // Assigning null forces a rebuild on the next read.
            private set
            {
                if (objPeriodicityStatementsList != null)
                {
                    foreach (NamedValue entry in objPeriodicityStatementsList)
                    {
                        entry.PropertyChanged -= PeriodicityStatementsReference_PropertyChanged;
                    }
                    objPeriodicityStatementsList.CollectionChanged -= PeriodicityStatements_CollectionChanged;
                }

                objPeriodicityStatementsList = value;
                if (objPeriodicityStatementsList != null)
                {
                    foreach (NamedValue entry in objPeriodicityStatementsList)
                    {
                        entry.PropertyChanged += PeriodicityStatementsReference_PropertyChanged;
                    }
                    objPeriodicityStatementsList.CollectionChanged += PeriodicityStatements_CollectionChanged;
                }
                NotifyPropertyChanged(() => SelectedPeriodicityStatementsList);
            }
        }

        /// <summary>
        /// Built like the periodicity list, but from the WhoProvidedStatements collection under
        /// structure item 153.
        /// </summary>
        public ObservableCollection<NamedValue> SelectedWhoProvidedStatementsList
        {
            get
            {
                if (objWhoProvidedStatementsList == null)
                {
                    List<NamedValue> entries = new List<NamedValue>();

                    XmlElement root = ExtendPropertiesXML.DocumentElement;
                    RStandardCollectionItem statesItem = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BusinessObjectExtendPropertyStructure).FindByID(153);
                    if (statesItem != null && root != null)
                    {
                        foreach (RStandardCollectionItem whoProvideStatementItem in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.WhoProvidedStatements))
                        {
                            XmlNode statesNode = root.SelectSingleNode("/root/" + statesItem.StringID + "/" + whoProvideStatementItem.StringID);
                            NamedValue state;
                            if (statesNode != null && statesNode.InnerText == "true")
                            {
                                state = new NamedValue(true, whoProvideStatementItem.Name);
                            }
                            else
                            {
                                state = new NamedValue(false, whoProvideStatementItem.Name);
                            }
                            state.PropertyChanged += WhoProvidedStatements_PropertyChanged;
                            entries.Add(state);
                        }
                    }

                    objWhoProvidedStatementsList = new ObservableCollection<NamedValue>(entries.OrderBy(entry => entry.Name));
                    objWhoProvidedStatementsList.CollectionChanged += WhoProvidedStatements_CollectionChanged;
                }

                return objWhoProvidedStatementsList;
            }
            private set
            {
                if (objWhoProvidedStatementsList != null)
                {
                    foreach (NamedValue entry in objWhoProvidedStatementsList)
                    {
                        entry.PropertyChanged -= WhoProvidedStatements_PropertyChanged;
                    }
                    objWhoProvidedStatementsList.CollectionChanged -= WhoProvidedStatements_CollectionChanged;
                }

                objWhoProvidedStatementsList = value;
                if (objWhoProvidedStatementsList != null)
                {
                    foreach (NamedValue entry in objWhoProvidedStatementsList)
                    {
                        entry.PropertyChanged += WhoProvidedStatements_PropertyChanged;
                    }
                    objWhoProvidedStatementsList.CollectionChanged += WhoProvidedStatements_CollectionChanged;
                }
                NotifyPropertyChanged(() => SelectedWhoProvidedStatementsList);
            }
        }

        /// <summary>
        /// Built like the periodicity list, but from the ProcedureIssuingStatements collection
        /// under structure item 123.
        /// </summary>
        public ObservableCollection<NamedValue> SelectedProcedureIssuingStatementsList
        {
            get
            {
                if (objProcedureIssuingStatementsList == null)
                {
                    List<NamedValue> entries = new List<NamedValue>();

                    XmlElement root = ExtendPropertiesXML.DocumentElement;
                    RStandardCollectionItem statesItem = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BusinessObjectExtendPropertyStructure).FindByID(123);
                    if (statesItem != null && root != null)
                    {
                        foreach (RStandardCollectionItem whoProvideStatementItem in RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ProcedureIssuingStatements))
                        {
                            XmlNode statesNode = root.SelectSingleNode("/root/" + statesItem.StringID + "/" + whoProvideStatementItem.StringID);
                            NamedValue state;
                            if (statesNode != null && statesNode.InnerText == "true")
                            {
                                state = new NamedValue(true, whoProvideStatementItem.Name);
                            }
                            else
                            {
                                state = new NamedValue(false, whoProvideStatementItem.Name);
                            }
                            state.PropertyChanged += ProcedureIssuingStatements_PropertyChanged;
                            entries.Add(state);
                        }
                    }
                    objProcedureIssuingStatementsList = new ObservableCollection<NamedValue>(entries.OrderBy(entry => entry.Name));
                    objProcedureIssuingStatementsList.CollectionChanged += ProcedureIssuingStatements_CollectionChanged;
                }

                return objProcedureIssuingStatementsList;
            }
            private set
            {
                if (objProcedureIssuingStatementsList != null)
                {
                    foreach (NamedValue entry in objProcedureIssuingStatementsList)
                    {
                        entry.PropertyChanged -= ProcedureIssuingStatements_PropertyChanged;
                    }
                    objProcedureIssuingStatementsList.CollectionChanged -= ProcedureIssuingStatements_CollectionChanged;
                }

                objProcedureIssuingStatementsList = value;
                if (objProcedureIssuingStatementsList != null)
                {
                    foreach (NamedValue entry in objProcedureIssuingStatementsList)
                    {
                        entry.PropertyChanged += ProcedureIssuingStatements_PropertyChanged;
                    }
                    objProcedureIssuingStatementsList.CollectionChanged += ProcedureIssuingStatements_CollectionChanged;
                }
                NotifyPropertyChanged(() => SelectedProcedureIssuingStatementsList);
            }
        }

        /// <summary>
        /// Keeps per-entry subscriptions in step with entries added to or removed from the list.
        /// The other two collection handlers below do the same for their own lists.
        /// </summary>
        void ProcedureIssuingStatements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (NamedValue entry in e.NewItems)
                {
                    entry.PropertyChanged += ProcedureIssuingStatements_PropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (NamedValue entry in e.OldItems)
                {
                    entry.PropertyChanged -= ProcedureIssuingStatements_PropertyChanged;
                }
            }
        }

        void WhoProvidedStatements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (NamedValue entry in e.NewItems)
                {
                    entry.PropertyChanged += WhoProvidedStatements_PropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (NamedValue entry in e.OldItems)
                {
                    entry.PropertyChanged -= WhoProvidedStatements_PropertyChanged;
                }
            }
        }

        void PeriodicityStatements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (NamedValue entry in e.NewItems)
                {
                    entry.PropertyChanged += PeriodicityStatementsReference_PropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (NamedValue entry in e.OldItems)
                {
                    entry.PropertyChanged -= PeriodicityStatementsReference_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Writes a checked or unchecked who-provided entry back into the XML, then applies the
        /// rule that checking one clears the periodicity entries named after the "Cancel" items.
        /// </summary>
        private void WhoProvidedStatements_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NamedValue objChangedItem = sender as NamedValue;
            if (e.PropertyName == "Value" && objChangedItem != null)
            {
                XmlElement root = ExtendPropertiesXML.DocumentElement;
                RStandardCollectionItem statesItem = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BusinessObjectExtendPropertyStructure).FindByID(153);
                bool? checkedValue = objChangedItem.Value as bool?;
                if (statesItem != null && root != null)
                {
                    List<IStandardCollectionItem> items = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.WhoProvidedStatements).Where(entry => entry.Name == objChangedItem.Name).ToList();
                    foreach (IStandardCollectionItem item in items)
                    {
                        string nodePath = "/root/" + statesItem.StringID + "/" + item.StringID;
                        XmlNode epxml = root.SelectSingleNode(nodePath);
                        // Only existing nodes are updated and none is created, so an item absent
                        // from the XML can be toggled in the list without the XML changing.
                        if (epxml != null)
                        {
                            if (checkedValue.HasValue && checkedValue.Value)
                            {
                                epxml.InnerXml = "true";
                            }
                            else
                            {
                                epxml.InnerXml = "false";
                            }
                        }
                    }

                    // The XML is serialised straight into the field, bypassing the
                    // ExtendProperties setter. That setter would discard the periodicity list,
                    // whose entries the code below may still be reading and changing.
                    sExtendProperties = ExtendPropertiesXML.InnerXml;
                    NotifyPropertyChanged(() => ExtendProperties);
                    NotifyPropertyChanged(() => ExtendPropertiesXML);

                    // Each entry unchecked here fires the periodicity handler, which writes false
                    // into its own node. Because that value is false, it triggers no further
                    // changes.
                    if (checkedValue.HasValue && checkedValue.Value)
                    {
                        items = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodicityStatements).Where(entry => entry.ShortName == "Cancel").ToList();
                        foreach (IStandardCollectionItem objItem in items)
                        {
                            List<NamedValue> entries = SelectedPeriodicityStatementsList.Where(
                                                       entry => entry.Name == objItem.Name && (bool?)entry.Value == true)
                                                        .ToList<NamedValue>();
                            foreach (NamedValue state in entries)
                            {
                                state.Value = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same write-back and "Cancel" rule as the who-provided handler, applied to the
        /// procedure-issuing section.
        /// </summary>
        private void ProcedureIssuingStatements_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NamedValue objChangedItem = sender as NamedValue;
            if (e.PropertyName == "Value" && objChangedItem != null)
            {
                XmlElement root = ExtendPropertiesXML.DocumentElement;
                RStandardCollectionItem statesItem = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BusinessObjectExtendPropertyStructure).FindByID(123);
                bool? checkedValue = objChangedItem.Value as bool?;
                if (statesItem != null && root != null)
                {
                    List<IStandardCollectionItem> items = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.ProcedureIssuingStatements).Where(entry => entry.Name == objChangedItem.Name).ToList();
                    foreach (IStandardCollectionItem item in items)
                    {
                        string nodePath = "/root/" + statesItem.StringID + "/" + item.StringID;
                        XmlNode epxml = root.SelectSingleNode(nodePath);
                        if (epxml != null)
                        {
                            if (checkedValue.HasValue && checkedValue.Value)
                            {
                                epxml.InnerXml = "true";
                            }
                            else
                            {
                                epxml.InnerXml = "false";
                            }
                        }
                    }

                    sExtendProperties = ExtendPropertiesXML.InnerXml;
                    NotifyPropertyChanged(() => ExtendProperties);
                    NotifyPropertyChanged(() => ExtendPropertiesXML);

                    if (checkedValue.HasValue && checkedValue.Value)
                    {
                        items = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodicityStatements).Where(entry => entry.ShortName == "Cancel").ToList();
                        foreach (IStandardCollectionItem objItem in items)
                        {
                            List<NamedValue> entries = SelectedPeriodicityStatementsList.Where(
                                                       entry => entry.Name == objItem.Name && (bool?)entry.Value == true)
                                                        .ToList<NamedValue>();
                            foreach (NamedValue state in entries)
                            {
                                state.Value = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the changed periodicity entry into the XML and then keeps "Cancel" exclusive.
        /// Checking a "Cancel" entry clears every other checked entry in all three lists; checking
        /// any other entry clears the checked "Cancel" entries. Unchecking cascades nothing.
        /// </summary>
        private void PeriodicityStatementsReference_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NamedValue objChangedItem = sender as NamedValue;
            if (e.PropertyName == "Value" && objChangedItem != null)
            {
                XmlElement root = ExtendPropertiesXML.DocumentElement;
                RStandardCollectionItem statesItem = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.BusinessObjectExtendPropertyStructure).FindByID(156);
                bool? checkedValue = objChangedItem.Value as bool?;
                if (statesItem != null && root != null)
                {
                    List<IStandardCollectionItem> items = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodicityStatements).Where(entry => entry.Name == objChangedItem.Name).ToList();
                    bool IsAnyOtherWithCancel = false;
                    foreach (IStandardCollectionItem item in items)
                    {
                        string nodePath = "/root/" + statesItem.StringID + "/" + item.StringID;
                        XmlNode epxml = root.SelectSingleNode(nodePath);
                        // The flag is set when the changed entry matches a "Cancel" item and has
                        // just been checked.
                        if (item.ShortName == "Cancel")
                        {
                            if (checkedValue.HasValue && checkedValue.Value)
                            {
                                IsAnyOtherWithCancel = true;
                            }
                        }
                        if (epxml != null)
                        {
                            if (checkedValue.HasValue && checkedValue.Value)
                            {
                                epxml.InnerXml = "true";
                            }
                            else
                            {
                                epxml.InnerXml = "false";
                            }
                        }
                    }

                    sExtendProperties = ExtendPropertiesXML.InnerXml;
                    NotifyPropertyChanged(() => ExtendProperties);
                    NotifyPropertyChanged(() => ExtendPropertiesXML);

                    // Each entry cleared here raises its handler with false, which only writes
                    // XML, so the cascade stops after one level. Only entry values change, not
                    // list membership, so the enumerations continue safely.
                    if (IsAnyOtherWithCancel)
                    {
                        foreach (NamedValue objState in SelectedPeriodicityStatementsList)
                        {
                            if (!objState.Equals(objChangedItem))
                            {
                                if (((bool?)objState.Value).GetValueOrDefault(false) && ((bool?)objState.Value).HasValue)
                                {
                                    objState.Value = false;
                                }
                            }
                        }
                        foreach (NamedValue objState in SelectedProcedureIssuingStatementsList)
                        {
                            if (((bool?)objState.Value).GetValueOrDefault(false) && ((bool?)objState.Value).HasValue)
                            {
                                objState.Value = false;
                            }
                        }
                        foreach (NamedValue objState in SelectedWhoProvidedStatementsList)
                        {
                            if (((bool?)objState.Value).GetValueOrDefault(false) && ((bool?)objState.Value).HasValue)
                            {
                                objState.Value = false;
                            }
                        }
                    }
                    else
                    {
                        // Example: "Cancel" is checked and the user checks another entry. The
                        // "Cancel" entry is set to false, its handler writes false to its node,
                        // and nothing further happens.
                        if (checkedValue.GetValueOrDefault(false) && checkedValue.HasValue)
                        {
                            items = RStandardCollectionPull.GetStandardCollection(RStandardCollectionTypes.PeriodicityStatements).Where(entry => entry.ShortName == "Cancel").ToList();
                            foreach (IStandardCollectionItem objItem in items)
                            {
                                List<NamedValue> entries = SelectedPeriodicityStatementsList.Where(
                                                           entry => entry.Name == objItem.Name && (bool?)entry.Value == true)
                                                            .ToList<NamedValue>();
                                foreach (NamedValue state in entries)
                                {
                                    state.Value = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Формирование номера счета
        /// </summary>
        [RServiceName("AC.Account_MakeNumber", AutoAddErrorParam = true)]
        public class RAccountMakeNumberService : RExecServiceAdapter
        {
            /// <summary>
            /// Takes a snapshot of all persisted account values as procedure parameters. Reading
            /// them through the getters triggers the account's lazy load first. DSCT and CSCT
            /// become 0 when null and null when out of decimal range.
            /// </summary>
            public RAccountMakeNumberService(RAccount account)
            {
                ACNC = account.ID;
                ACCN = account.Name;
                ACST = (int)account.ApplicationState;
                ACRC = account.curc;
                ACGN = account.ACGN;
                BACC = account.BalanceAccountNumber;
                BLV1 = account.BalanceLevel1;
                SANM = account.ConsolidatedAccountID;
                SBCD = account.SettlementBankID;
                COAC = account.Comment;
                OWID = account.OwnerDepartmentID;
                MBST = account.OwnerTypeID;
                MBID = account.OwnerId;
                STCD = account.StartDate;
                CLDT = account.CloseDate;
                OEID = account.OEID;
                CEID = account.CEID;
                SEID = account.OperDocId;
                PHID = account.PhaseId;
                ACPR = account.ACPR;
                CLSN = account.CLSN;
                AHCD = account.MetricValue;
                VALD = account.ValueDate;
                try
                {
                    DSCT = Convert.ToDecimal(account.DSCT);
                }
                catch (OverflowException)
                {
                    DSCT = null;
                }
                try
                {
                    CSCT = Convert.ToDecimal(account.CSCT);
                }
                catch (OverflowException)
                {
                    CSCT = null;
                }
                TAGO = account.ObjectTag;
                AGID = account.AGID;
                ATYP = account.ATYP;
            }

            /// <summary>
            /// Also sends the number template; ACCTEMPL is set only by this constructor.
            /// </summary>
            public RAccountMakeNumberService(RAccount account, string AccTemplate)
                : this(account)
            {
                ACCTEMPL = AccTemplate;
            }

            [RServiceProperty("p_nACNC")]
            public decimal? ACNC { get; set; }

            /// <summary>
            /// The only InputOutput parameter. It carries the current number in and the generated
            /// number out, up to 70 characters.
            /// </summary>
            [RServiceProperty("p_sACCN", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2, Size = 70)]
            public string ACCN { get; set; }

            [RServiceProperty("p_nACST")]
            public decimal? ACST { get; set; }

            [RServiceProperty("p_nACRC")]
            public decimal? ACRC { get; set; }

            [RServiceProperty("p_nACGN")]
            public decimal? ACGN { get; set; }

            [RServiceProperty("p_sBACC")]
            public string BACC { get; set; }

            [RServiceProperty("p_sBLV1")]
            public string BLV1 { get; set; }

            [RServiceProperty("p_nSANM")]
            public decimal? SANM { get; set; }

            [RServiceProperty("p_nSBCD")]
            public decimal? SBCD { get; set; }

            [RServiceProperty("p_sCOAC")]
            public string COAC { get; set; }

            [RServiceProperty("p_nOWID")]
            public decimal? OWID { get; set; }

            [RServiceProperty("p_nMBST")]
            public decimal? MBST { get; set; }

            [RServiceProperty("p_nMBID")]
            public decimal? MBID { get; set; }

            [RServiceProperty("p_dSTCD")]
            public DateTime? STCD { get; set; }

            [RServiceProperty("p_dCLDT")]
            public DateTime? CLDT { get; set; }

            [RServiceProperty("p_nOEID")]
            public decimal? OEID { get; set; }

            [RServiceProperty("p_nCEID")]
            public decimal? CEID { get; set; }

            [RServiceProperty("p_nSEID")]
            public decimal? SEID { get; set; }

            [RServiceProperty("p_nPHID")]
            public decimal? PHID { get; set; }

            [RServiceProperty("p_nACPR")]
            public decimal? ACPR { get; set; }

            [RServiceProperty("p_nCLSN")]
            public decimal? CLSN { get; set; }

            [RServiceProperty("p_sAHCD")]
            public string AHCD { get; set; }

            [RServiceProperty("p_dVALD")]
            public DateTime? VALD { get; set; }

            [RServiceProperty("p_nDSCT")]
            public decimal? DSCT { get; set; }

            [RServiceProperty("p_nCSCT")]
            public decimal? CSCT { get; set; }

            [RServiceProperty("p_nTAGO")]
            public decimal? TAGO { get; set; }

            /// <summary>
            /// Excluded from the procedure call by RNonServiceProperty and not set by either
            /// constructor.
            /// </summary>
            [RNonServiceProperty]
            public decimal? ACCT { get; set; }

            [RServiceProperty("p_nAGID")]
            public decimal? AGID { get; set; }

            [RServiceProperty("p_sATYP")]
            public string ATYP { get; set; }

            [RServiceProperty("p_ACCTEMPL")]
            public string ACCTEMPL { get; set; }
        }

        /// <summary>
        /// Проверка и дозагрузка параметров счета
        /// </summary>
        [RServiceName("AC.Account_CheckLoadParam", AutoAddErrorParam = true)]
        public class RAccountCheckLoadService : RExecServiceAdapter
        {
            /// <summary>
            /// Target account that VirtExecute writes the procedure's outputs back into.
            /// </summary>
            private RAccount _acc;

            /// <summary>
            /// Takes the same snapshot as the make-number service, but into private properties, and
            /// keeps the account for write-back.
            /// </summary>
            public RAccountCheckLoadService(RAccount account)
            {
                _acc = account;
                nACNC = _acc.ID;
                sACCN = _acc.Name;
                nACST = _acc.ApplicationStateID;
                nACRC = _acc.curc;
                nACGN = _acc.ACGN;
                sBACC = _acc.BalanceAccountNumber;
                sBLV1 = _acc.BalanceLevel1;
                nSANM = _acc.ConsolidatedAccountID;
                nSBCD = _acc.SettlementBankID;
                sCOAC = _acc.Comment;
                nOWID = _acc.OwnerDepartmentID;
                nMBST = _acc.OwnerTypeID;
                nMBID = _acc.OwnerId;
                dSTCD = _acc.StartDate;
                dCLDT = _acc.CloseDate;
                nOEID = _acc.OEID;
                nCEID = _acc.CEID;
                nSEID = _acc.OperDocId;
                nPHID = _acc.PhaseId;
                nACPR = _acc.ACPR;
                nCLSN = _acc.CLSN;
                sAHCD = _acc.MetricValue;
                dVALD = _acc.ValueDate;
                try
                {
                    nDSCT = Convert.ToDecimal(_acc.DSCT);
                }
                catch (OverflowException)
                {
                    nDSCT = null;
                }
                try
                {
                    nCSCT = Convert.ToDecimal(_acc.CSCT);
                }
                catch (OverflowException)
                {
                    nCSCT = null;
                }
                nTAGO = _acc.ObjectTag;
                nAGID = _acc.AGID;
                sATYP = _acc.ATYP;
            }

            /// <summary>
            /// Every parameter is InputOutput, so the procedure may adjust any of them. Size sets
            /// the output buffer for text: 70 for the number, 10 for the balance fields, 3 for
            /// ATYP.
            /// </summary>
            [RServiceProperty("p_nACNC", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nACNC { get; set; }

            [RServiceProperty("p_sACCN", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2, Size = 70)]
            private string sACCN { get; set; }

            [RServiceProperty("p_nACST", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nACST { get; set; }

            [RServiceProperty("p_nACRC", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nACRC { get; set; }

            [RServiceProperty("p_nACGN", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nACGN { get; set; }

            [RServiceProperty("p_sBACC", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2, Size = 10)]
            private string sBACC { get; set; }

            [RServiceProperty("p_sBLV1", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2, Size = 10)]
            private string sBLV1 { get; set; }

            [RServiceProperty("p_nSANM", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nSANM { get; set; }

            [RServiceProperty("p_nSBCD", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nSBCD { get; set; }

            [RServiceProperty("p_sCOAC", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2, Size = 100)]
            private string sCOAC { get; set; }

            [RServiceProperty("p_nOWID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nOWID { get; set; }

            [RServiceProperty("p_nMBST", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nMBST { get; set; }

            [RServiceProperty("p_nMBID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nMBID { get; set; }

            [RServiceProperty("p_dSTCD", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Date)]
            private DateTime? dSTCD { get; set; }

            [RServiceProperty("p_dCLDT", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Date)]
            private DateTime? dCLDT { get; set; }

            [RServiceProperty("p_nOEID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nOEID { get; set; }

            [RServiceProperty("p_nCEID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nCEID { get; set; }

            [RServiceProperty("p_nSEID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nSEID { get; set; }

            [RServiceProperty("p_nPHID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nPHID { get; set; }

            [RServiceProperty("p_nACPR", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nACPR { get; set; }

            [RServiceProperty("p_nCLSN", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nCLSN { get; set; }

            [RServiceProperty("p_sAHCD", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2, Size = 254)]
            private string sAHCD { get; set; }

            [RServiceProperty("p_dVALD", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Date)]
            private DateTime? dVALD { get; set; }

            [RServiceProperty("p_nDSCT", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nDSCT { get; set; }

            [RServiceProperty("p_nCSCT", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nCSCT { get; set; }

            [RServiceProperty("p_nTAGO", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nTAGO { get; set; }

            [RServiceProperty("p_nAGID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
            private decimal? nAGID { get; set; }

            [RServiceProperty("p_sATYP", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Varchar2, Size = 3)]
            private string sATYP { get; set; }

            protected override void VirtExecute(IRSaveProvider provider, SQLSecurityOptions securityOptions)
            {
                base.VirtExecute(provider, securityOptions);

                _acc.ID = nACNC.HasValue ? nACNC.Value : 0;
                _acc.Name = sACCN;
                _acc.ApplicationStateID = nACST.HasValue ? (int)nACST.Value : 0;
                _acc.curc = nACRC.HasValue ? nACRC.Value : 0;
                // ACGN goes through its syncing setter before BalanceAccountNumber is written, so
                // the balance number returned by the procedure overrides whatever the sync chose.
                _acc.ACGN = nACGN.HasValue ? nACGN.Value : 0;
                _acc.BalanceAccountNumber = sBACC;
                _acc.BalanceLevel1 = sBLV1;
                _acc.ConsolidatedAccountID = nSANM;
                _acc.SettlementBankID = nSBCD;
                _acc.Comment = sCOAC;
                _acc.OwnerDepartmentID = nOWID;
                _acc.OwnerTypeID = nMBST;
                _acc.OwnerId = nMBID;
                _acc.StartDate = dSTCD;
                _acc.CloseDate = dCLDT;
                _acc.OEID = nOEID;
                _acc.CEID = nCEID;
                _acc.OperDocId = nSEID;
                _acc.PhaseId = nPHID;
                _acc.ACPR = nACPR;
                _acc.CLSN = nCLSN;
                _acc.MetricValue = sAHCD;
                _acc.ValueDate = dVALD;
                _acc.DSCT = Convert.ToDouble(nDSCT);
                _acc.CSCT = Convert.ToDouble(nCSCT);
                // The cast to int truncates any fraction in the returned tag.
                _acc.ObjectTag = (int?)nTAGO;
                _acc.AGID = nAGID;
                _acc.ATYP = sATYP;
            }
        }
    }
}
