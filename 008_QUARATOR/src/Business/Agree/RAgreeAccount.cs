/*
 * Represents one account slot of an agreement. It ties together the owning agreement, the product
 * account definition and the actual account, and it manages the account's tariffs and interest
 * schema. Loading reads one joined N32/N67 row and fills both the link fields and an RAccount from
 * it. Saving first handles a pending deletion, then inserts or updates the link (different
 * adapters for reference and ordinary accounts), then saves the tariffs. The interest schema is
 * kept in tariff code 1: InterestShema, InterestShemaId and SelectShema all go through
 * setInterestShema, which replaces or closes the current schema and recomputes the rate with
 * GetInterest. Many properties are lazy caches that setters reset when the account changes.
 */
using System;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using QUARATOR.Agree.Agree;
using QUARATOR.Agree.Services;
using QUARATOR.Business.Financial;
using QUARATOR.Business.Money;
using QUARATOR.Collection;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.Metadata.Reflection;
using QUARATOR.BankProduct.Product;
using QUARATOR.Business.Core;
using QUARATOR.TypeManager.Common;

namespace QUARATOR.Business.Agree
{
    public class RAgreeAccount : RObject
    {       

        #region Fields

        /// <summary>
        /// Set to true by N32Load once a database row has been copied into the link fields.
        /// </summary>
        internal bool _loaded = false;
        RChangeAccountNumberAdapter m_changeAccountNumberAdapter;
        RAccountTariffCollection tarifs = null;
        /// <summary>
        /// Oracle outer join: the (+) keeps the N32 row even when no N67 account row matches its
        /// account code. :ID is this object's N32 identifier.
        /// </summary>
        private static string sSQL = "Select * from  N32,N67 where N32OBID=:ID And n32acnc=N67ACNC(+)";
      
        /// <summary>
        /// Cache for CustomSchemaCollection. It is built on first read and never cleared here.
        /// </summary>
        private QUARATOR.BankProduct.Product.RInterestSchemaCollection objCustomSchemaCollection = null;
        private RAccountShema _interestShema = null;
        private IShema selectShema = null;
        /// <summary>
        /// Null means "not yet derived". The InterestShemaId getter then fills it from
        /// InterestShema, and the InterestShema setter keeps it in step.
        /// </summary>
        private decimal? interestShemaId = null;
        private decimal accountNumberCode;
        private decimal _currCode;
        private decimal _phid;
        private decimal _seid;
        private string _hashcode;
        private RBaseAgree _agree;
        private decimal _acgn;
        internal RAccountType _accountType;
        private static string _interest_SQL = @"select interest.RATE_ACGN(:AGID,:AGTP ,:CURC, Fin.Operdate) from dual";
        private static string _interest_SQLOpen = @"select  interest.RATE(:ACNC)from dual";
        /// <summary>
        /// Тип продуктового счёта
        /// </summary>
        private RProductAccount _productAccount;

        /// <summary>
        /// Фактический счет
        /// </summary>
        internal RAccount _account = null;

        /// <summary>
        /// Account marked for removal by DeleteAccount. It stays here until VirtSave deletes it or
        /// CancelDeleteAccount restores it.
        /// </summary>
        RAccount _deletedAccount;

        /// <summary>
        /// Cached rate. Null means the Interest getter will ask GetInterest again. The Account
        /// setter resets it.
        /// </summary>
        decimal? _interest = null;
        /// <summary>
        /// Описание % ставки
        /// </summary>
        public string interestDesc = null;

        /// <summary>
        /// Lazily copied from Account on first read while an account exists.
        /// </summary>
        IConsolidatedAccount _consolidatedAccount;
        /// <summary>
        /// Generated once per instance by AdditionalHashCode.
        /// </summary>
        string s_additionalHashCode = null;
        string _metricHashCode = null;
        /// <summary>
        /// Null until IsHasTurnover has queried the database once.
        /// </summary>
        bool? isHasTurnover = null;
        /// <summary>
        /// Null means recompute on next read. It is reset by the Account setter and at the end of
        /// Create.
        /// </summary>
        bool? isEditableNameAccount = null; //Признак редактируемости наименования счёта

        #endregion

        #region Ctor

        /// <summary>
        ///   Конструктор для группового ввода 
        /// </summary>
        /// <param name="agree"></param>
        /// <param name="productAccount"></param>
        public RAgreeAccount(RBaseAgree agree, RProductAccount productAccount)
        {
            this._agree = agree;
            this._productAccount = productAccount;
            // The account type code comes from the product account, so productAccount must not be
            // null here.
            Acgn = productAccount.AccountType.ID;
        }

        /// <summary>
        /// Конструктор для резервирования области памяти
        /// N32, N67
        /// </summary>
        /// <param name="agree">бух. договор, владелец счета</param>
        /// <param name="acgn">тип счета</param>
        /// <param name="changeACCNNotPermiss">Изменить номер счета ACCN без разрешений?</param>
        public RAgreeAccount(RBaseAgree agree, decimal acgn, bool changeACCNNotPermiss)
        {
            // No product account is kept. AccountType therefore falls back to a lookup by Acgn,
            // IsRefferenceAccount is false, and ActivPass returns "No".
            this._agree = agree;
            this.Acgn = acgn;
        }

        /// <summary>
        /// Конструктор для сверки изменения язаиса о действующих счетах в договоре
        /// N32, N67
        /// </summary>
        /// <param name="agree">бух. договор, владелец счета</param>
        /// <param name="account">Счёт</param>
        /// <param name="changeACCNNotPermiss">Изменить номер счета ACCN без разрешений?</param>
        public RAgreeAccount(RBaseAgree agree, RAccount account, bool changeACCNNotPermiss)
        {
            // Acgn stays 0 and ProductAccount stays null. AccountType can then be resolved only if
            // it is assigned explicitly.
            this._agree = agree;
            this._account = account;
        }

        #endregion

        #region PublicProperties

        /// <summary>
        /// Тарифы
        /// </summary>
        public RAccountTariffCollection Tariffs
        {
            get
            {
                // Created and loaded from the database on the first read. Later reads reuse the
                // same collection until the setter replaces it.
                if (tarifs == null)
                {
                    tarifs = new RAccountTariffCollection(this);
                    tarifs.Load();
                }
                return tarifs;
            }
            set
            {
                // A new tariff set can carry a different interest tariff. For non-reference
                // accounts the schema and rate are therefore re-derived from it right away, so
                // InterestShema and Interest match tariff 1 of the new set.
                tarifs = value;


                //Если счет не ссылочный
                if (!this.IsRefferenceAccount)
                {
                    //Следим, чтобы этот реквизит был всегда инициализирован
                    InterestShema = getInterestShema();

                    _interest = GetInterest();
                 
                }
                NotifyPropertyChanged(() => Tariffs);
            }
        }
        public QUARATOR.BankProduct.Product.RInterestSchemaCollection CustomSchemaCollection
        {
            get
            {
                // Built only once, and only when the product account has no reference type.
                // ProductAccount must be set. When a reference type exists, the field stays null
                // and the check repeats on every read.
                if (objCustomSchemaCollection == null )
                {
                    // A null and a zero ReferenceAccountTypeID are treated the same here.
                    if((ProductAccount.ReferenceAccountTypeID ?? 0) == 0)
                    {
                        // Order of entries: pseudo schema 0 ("not set"), pseudo schema -1
                        // ("individual schema"), then the product's available schemas, then
                        // possibly the current schema.
                        objCustomSchemaCollection = new QUARATOR.BankProduct.Product.RInterestSchemaCollection();

                        QUARATOR.BankProduct.Product.RAvailableInterestSchema objAvailableSchema = new QUARATOR.BankProduct.Product.RAvailableInterestSchema()
                        {
                            InterestSchema = new QUARATOR.Agree.Agree.RShema(0)
                            {
                                Name = "не задано"
                            }
                        };

                        objCustomSchemaCollection.Add(objAvailableSchema);

                        objAvailableSchema = new QUARATOR.BankProduct.Product.RAvailableInterestSchema()
                        {
                            InterestSchema = new QUARATOR.Agree.Agree.RShema(-1)
                            {
                                Name = "индивидуальная схема"
                            }
                        };

                        objCustomSchemaCollection.Add(objAvailableSchema);

                        objCustomSchemaCollection.AddRange(ProductAccount.AvailableInterestSchemaCollection);

                        // A current schema with a positive ID that the product no longer offers is
                        // appended. That way the dropdown can still show the value the account
                        // actually has.
                        if (InterestShema != null && InterestShema.ID > 0)
                        {
                            if (!objCustomSchemaCollection.Any(i => i.InterestSchema.ID == InterestShema.ID))
                            {
                                objAvailableSchema = new QUARATOR.BankProduct.Product.RAvailableInterestSchema()
                                {
                                    InterestSchema = InterestShema
                                };

                                objCustomSchemaCollection.Add(objAvailableSchema);
                            }
                        }
                    }
                }

                return objCustomSchemaCollection;

                
            }
            // Assigned values are discarded; the collection is always derived.
            set
            {

            }
        }

        /// <summary>
        /// Текущая схема расчета %%
        /// </summary>
        public RAccountShema InterestShema
        {
            get
            {
                // Derived from tariff 1 on the operational date through getInterestShema. A null
                // result is not cached, so the lookup runs again on each read.
                if (_interestShema == null)
                {
                    _interestShema = this.getInterestShema();
                }
                return _interestShema;
            }
            set
            {
                _interestShema = value;

                NotifyPropertyChanged(() => InterestShema);
                // Keeps the cached ID in step with the schema. Null clears it, and the
                // InterestShemaId getter then reports 0.
                interestShemaId = value == null ? (decimal?)null : value.ID;
                NotifyPropertyChanged(() => this.InterestShemaId);
            }
        }

        /// <summary>
        /// ID выбранной схемы расчета %% в искуссвенном дропдауне 
        /// </summary>
        public IShema SelectShema
        {
            get
            {
                // Picks the dropdown entry whose schema ID equals the current schema's ID. With no
                // schema it picks pseudo entry 0. The result is cached until the setter runs.
                if (selectShema == null && CustomSchemaCollection != null)
                {
                    if (InterestShema != null)
                    {
                        selectShema = CustomSchemaCollection.FirstOrDefault(i => i.InterestSchema.ID == InterestShema.ID).InterestSchema;
                    }
                    else
                    {
                        selectShema = CustomSchemaCollection.FirstOrDefault(i => i.InterestSchema.ID == 0).InterestSchema;
                    }
                }
                return selectShema;

            }
            set
            {
                selectShema = value;

                // A null selection is treated as ID 0. setInterestShema then replaces the current
                // schema with a schema record of ID 0.
                if (value != null)
                {
                    setInterestShema(value.ID);
                }
                else
                {
                    setInterestShema(0);
                }

                NotifyPropertyChanged(() => SelectShema);


               
            }
        }

        /// <summary>
        /// Checked in VirtCheckValue against the schema that setDefInterestShema picked from the
        /// selection tree.
        /// </summary>
        [RValidateProperty]
        public decimal InterestShemaId
        {
            get
            {
                // When nothing is cached, the value is taken from InterestShema. Zero means no
                // schema.
                if (!interestShemaId.HasValue)
                    if (InterestShema == null)
                        interestShemaId = 0;
                    else
                        interestShemaId = InterestShema.ID;

                return interestShemaId ?? 0;
            }
            set
            {

                // The ID is stored before setInterestShema runs. That method assigns
                // _interestShema directly and does not touch interestShemaId, so the value set
                // here stays.
                interestShemaId = value;

                setInterestShema(value);

                NotifyPropertyChanged(() => InterestShemaId);
            }
        }

        /// <summary>
        /// Код счета(ID счета)
        /// </summary>
        [RSavedProperty("", "AccountNumberCode")]
        public decimal AccountNumberCode
        {
            get
            {
                // Zero means no actual account is linked. Account, VirtLoad, VirtSave and Create
                // all test for a positive value.
                CheckLoad();
                return accountNumberCode;
            }
            set
            {
                accountNumberCode = value;
                NotifyPropertyChanged(() => AccountNumberCode);
            }
        }

        /// <summary>
        /// Код валюты счета
        /// </summary>
        [RSavedProperty("", "AccountCurrCode")]
        public decimal CurrCode
        {
            get
            {
                CheckLoad();
                return this._currCode;
            }
            set
            {
                this._currCode = value;
                NotifyPropertyChanged(() => CurrCode);
            }
        }

        /// <summary>
        /// Код элемента истории в лимитных связках
        /// </summary>
        [RSavedProperty("", "PHID")]
        public decimal PHID
        {
            get
            {
                CheckLoad();
                return this._phid;
            }
            set
            {
                this._phid = value;
                NotifyPropertyChanged(() => PHID);
            }
        }

        /// <summary>
        /// Код лимитной связки
        /// </summary>
        [RSavedProperty("", "SEID")]
        public decimal SEID
        {
            get
            {
                CheckLoad();
                return this._seid;
            }
            set
            {
                this._seid = value;
                NotifyPropertyChanged(() => SEID);
            }
        }

        /// <summary>
        /// Хеш-код механизма
        /// </summary>
        [RSavedProperty("", "Hashcode")]
        public string Hashcode
        {
            get
            {
                CheckLoad();
                return this._hashcode;
            }
            set
            {
                this._hashcode = value;
                NotifyPropertyChanged(() => Hashcode);
            }
        }

        /// <summary>
        /// Строительный блок, к которому относится счёт(влкадка Договр, поле-единица Рахунки клиента) 
        /// </summary>
        public RBaseAgree Agree
        {
            get
            {
                return _agree;
            }
        }

        /// <summary>
        /// Тип счета
        /// </summary>
        internal decimal Acgn
        {
            // Account type code. It is used for the AccountType fallback, for the type 1 and 21
            // checks, and as a query parameter in getT44Tarifs.
            get
            {
                return _acgn;
            }
            set
            {
                _acgn = value;
            }
        }

        /// <summary>
        ///  Тип счета
        /// </summary>
        public RAccountType AccountType
        {
            get
            {
                // Lookup order: the product account's type first, then the registry by Acgn when
                // Acgn is positive. If neither applies the result is null, and it is looked up
                // again on the next read.
                if (_accountType == null)
                {
                    if (ProductAccount != null)
                    {
                        // Тип счета по срезу  в бп
                        _accountType = ProductAccount.AccountType as RAccountType;
                    }
                    else if (Acgn > 0)
                    {
                        _accountType = RAccountType.GetAccountType(Acgn) as RAccountType;
                    }
                }

                return _accountType;
            }
            set
            {
                _accountType = value;
                NotifyPropertyChanged(() => AccountType);
            }
        }

        /// <summary>
        /// Временный счет (добавлен/изменяется)
        /// </summary>
        public RProductAccount ProductAccount
        {
            get
            {
                return _productAccount;
            }
        }

        /// <summary>
        /// Фактический счет
        /// </summary>
        [RSavedProperty("", "Account")]
        public RAccount Account
        {
            get
            {
                // Built on demand from AccountNumberCode, but only when that code is positive.
                // Otherwise it returns null.
                if (this._account == null && this.AccountNumberCode > 0)
                    this._account = new RAccount(AccountNumberCode);


                return _account;
            }
            set
            {
                // Keeps AccountNumberCode in step (0 when null). It refreshes AccountName, which
                // is read from the account. It also clears the editability and rate caches,
                // because both depend on the account.
                _account = value;
                if (_account == null)
                    AccountNumberCode = 0;
                else
                {
                    AccountNumberCode = _account.ID;
                }
                NotifyPropertyChanged(() => Account);
                NotifyPropertyChanged(() => AccountName);
                isEditableNameAccount = null;
                NotifyPropertyChanged(() => IsEditableNameAccount);

                _interest = null;
                RaisePropertyChanged(() => Interest);
            }
        }

        /// <summary>
        /// Удаленный счет
        /// </summary>
        [RSavedProperty("", "DeletedAccount")]
        public RAccount DeletedAccount
        {
            // Set by DeleteAccount, cleared by CancelDeleteAccount, and read by VirtSave to decide
            // what to remove.
            get
            {
                return _deletedAccount;
            }
            set { _deletedAccount = value; }
        }
        #endregion

        #region PublicFacadeProperty

        /// <summary>
        /// Номер счета(Field)
        /// </summary>
        [RValidateProperty]
        [RSavedProperty("", "AccountName")]
        public string AccountName
        {
            get
            {
                // Precedence: the real account number first. Then come placeholders for a missing
                // product account and for a reference to another contract. Then the comment of the
                // bank product account whose type ID equals ReferenceAccountTypeID; for example,
                // type 5 with comment X gives "<X>". Last comes the OpenMode text, which is also
                // used when no matching type is found.
                if (Account != null)
                {
                    return Account.Name;
                }
                else if (ProductAccount == null)
                {
                    return "<Не определился счет продукта>";
                }
                else if (ProductAccount.IsReferenceToAnotherContractAccount)
                {
                    return "<Ccылка на счет из другого договора>";
                }
                else if (ProductAccount.ReferenceAccountTypeID > 0 && ProductAccount.ReferenceAccountTypeID != null)
                {
                    foreach (RProductAccount iAccount in Agree.BankProduct.AccountCollection)
                    {
                        if (iAccount.AccountType.ID == ProductAccount.ReferenceAccountTypeID && ProductAccount.ReferenceAccountTypeID != null)
                        {
                            return "<" + iAccount.AccountType.Comment + ">";
                        }
                    }
                }
                return this.OpenMode;
            }
            set
            {
                // The name is written through to an existing account only. Without an account it
                // throws.
                if (Account != null)
                {
                    Account.Name = value;
                    NotifyPropertyChanged(() => AccountName);
                }
                else
                    throw new Exception(@"Нельзя изменять _phid счета если счета нет.");
            }
        }

        /// <summary>
        /// Способ открытия счета
        /// </summary>
        public string OpenMode
        {
            get
            {
                // Maps the account type's open mode to placeholder text; any other mode gives an
                // empty string. AccountType must be resolvable here.
                if (AccountType.OpenMode == ROpenAccountMode.Auto)
                {
                    return "<счет открывается автоматически>";
                }
                else if (AccountType.OpenMode == ROpenAccountMode.Always)
                {
                    return "<Всегда>";
                }
                else if (AccountType.OpenMode == ROpenAccountMode.Alter)
                {
                    return "<может быть открыт оператором>";
                }
                return "";

            }
        }
        /// <summary>
        /// Входящий остаток
        /// </summary>
        public RSum AccountRest
        {
            get
            {
                // Null when there is no account, or when the account's rest is not an RSum.
                if (Account != null && Account != null)
                {
                    return Account.Rest as RSum;
                }
                return null;
            }
        }


        /// <summary>
        /// % ставка
        /// </summary>
        public decimal? Interest
        {
            get
            {
                // Computed only for non-reference accounts that have a schema. GetInterest also
                // fills InterestDesc as a side effect.
                if (_interest == null && InterestShema != null && !IsRefferenceAccount )
                        this._interest = GetInterest();
                

                return _interest;
            }
        }

        /// <summary>
        /// Описание % ставки
        /// </summary>
        public string InterestDesc
        {
            get
            {
                // The description is produced only by GetInterest. Reading it therefore triggers
                // that query when neither the description nor the rate is cached, and the Interest
                // change is raised as well.
                if (interestDesc == null && _interest == null && InterestShema != null && !IsRefferenceAccount)
                {
                    _interest = GetInterest();
                    RaisePropertyChanged(() => Interest);
                }

                return interestDesc;
            }
            private set
            {
                // Also called from GetInterest, so each query result raises InterestDesc change
                // notifications.
                this.interestDesc = value;
                RaisePropertyChanged(() => InterestDesc);

            }
        }

        /// <summary>
        /// Актив/Пассив
        /// </summary>
        public string ActivPass
        {
            get
            {
                // Checks run in order: no product account, reference to another contract,
                // reference type with a positive ID, then active/passive from AccountII. An empty
                // string is returned when AccountII is missing.
                if (ProductAccount == null)
                {
                    return "No";
                }
                else if (ProductAccount.IsReferenceToAnotherContractAccount)
                {
                    return "Из друг. дог.";
                }
                else if (ProductAccount.ReferenceAccountTypeID > 0 && ProductAccount.ReferenceAccountTypeID != null)
                {
                    return "Ссылочный";
                }
                else if (ProductAccount.AccountII != null)
                {
                    if (ProductAccount.AccountII.IsActiveState)
                    {
                        return "Актив";
                    }
                    return "Пассив";
                }
                else return string.Empty;
            }
        }

        /// <summary>
        /// Консолидируемый счет
        /// </summary>
        public IConsolidatedAccount ConsolidatedAccount
        {
            get
            {
                // Cached on the first read that finds an account. A null result is retried on
                // later reads.
                if (_consolidatedAccount == null && Account != null)
                {
                    _consolidatedAccount = Account.ConsolidatedAccount;
                }
                return _consolidatedAccount;
            }
        }



        /// <summary>
        /// Ссылочный счет?
        /// </summary>
        /// <returns>ли признак что счет ссылочный</returns>
        public bool IsRefferenceAccount
        {
            get
            {
                // Any non-null ReferenceAccountTypeID counts here, including 0, as does a
                // reference to another contract's account. Without a product account the answer is
                // false.
                if (ProductAccount == null)
                {
                    return false;
                }
                return ProductAccount.ReferenceAccountTypeID != null || ProductAccount.IsReferenceToAnotherContractAccount;
            }
        }


        /// <summary>
        /// Переменная для связи Счета и AgreeAccounta
        /// </summary>
        public string AdditionalHashCode
        {
            get
            {
                // A new GUID on first read, then kept for the life of the instance. Each instance
                // therefore gets a distinct value.
                if (s_additionalHashCode == null)
                {
                    s_additionalHashCode = System.Guid.NewGuid().ToString();
                }
                return s_additionalHashCode;
            }
        }


        /// <summary>
        /// Закрытой ли счёт?
        /// </summary>
        /// <returns>ли признак что счет закрыт</returns>
        public bool IsClosedAccount
        {
            get
            {
                // True only when an account exists and its application state is DepositClosed.
                if (Account == null)
                {
                    return false;
                }
                return Account.ApplicationState == AccountState.DepositClosed;                
            }            
        }


        /// <summary>
        /// Хэш-код механизма начисления комиссии
        /// </summary>
        public string MetricHashCode
        {
            get
            {
                // While an account exists, the getter refreshes the stored value from it on each
                // read. Without an account it returns the last value set.
                if (Account != null)
                {
                    _metricHashCode = Account.MetricValue;
                }
                return _metricHashCode;
            }
            set
            {
                if (Account != null)
                {
                    Account.MetricValue = value;
                }
                // Also stored locally, so Create can copy it onto the account once that account
                // has been created and loaded.
                _metricHashCode = value;
            }
        }


        /// <summary>
        /// Признак наличия встречных оборотов по счету
        /// </summary>
        public bool IsHasTurnover
        {
            get
            {
                // Queried once through the IsAccountHasTurnover adapter by account ID, then
                // cached. It is false when there is no account or the account is a reference one.
                // The setter ignores assignments.
                if (Account!=null && !IsRefferenceAccount && isHasTurnover == null)
                {
                    var objAdapter = new IsAccountHasTurnover(Account.ID);
                    objAdapter.Execute();
                    isHasTurnover = objAdapter.Value;
                }
                return isHasTurnover ?? false;
            }
            set
            {}
        }

        public ICurrency Currency
        {
            get
            {
                // RCurrency.Any when the product account has no currency. RCurrency.Empty when
                // there is no product account at all.
                if (ProductAccount != null)
                {
                    return ProductAccount.Currency == null ? RCurrency.Any : ProductAccount.Currency;
                }
                return RCurrency.Empty;
            }
        }
       

        /// <summary>
        /// Редактирование наименования счета через списочное меню на листенге
        /// </summary>
        public bool IsEditableNameAccount
        {
            get
            {
                // The false branch is the only one that changes the outcome. The second branch
                // caches true, and an auto-open account with an empty name leaves the cache null
                // and also returns true, but it is re-evaluated on each read.
                if (isEditableNameAccount == null)
                {
                    //Счёт не открыт, ссылочный, закрыт или невозможно редактировать договор -- запрет
                    if (Account == null || IsRefferenceAccount || IsClosedAccount || !Agree.IsHasRightOnWrite )
                    {
                        isEditableNameAccount = false;
                    }
                    //Счёт открывается не автоматически или наименование уже задано -- разрешено
                    else if (AccountType.OpenMode != ROpenAccountMode.Auto || !string.IsNullOrEmpty(Account.Name))
                    {
                        isEditableNameAccount = true;
                    }
                }
                return isEditableNameAccount ?? true;
            }
        }

        #endregion


        #region ProtectedPublicMethods

        protected override void VirtLoad(IRSaveProvider pConnection)
        {
            // ID 0 means the link has never been saved, so there is nothing to read.
            if (ID == 0)
            {
                return;
            }
            // Selects the joined link and account row. A missing row throws; a found row is handed
            // to Load on the same reader.
            var objCommand = new RBaseCommand(sSQL);
            objCommand.Parameters.Add("ID", ID);
            using (IDataReader objReader = pConnection.ExecuteReader(objCommand.SQL, objCommand.Parameters))
            {
                if (objReader.Read())
                {
                    Load(objReader);
                }
                else
                {
                    throw new Exception("Не найден счет с ID=" + ID);
                }
            }
        }
        protected override void VirtLoad(IDataRecord reader)
        {
            // The joined record holds both the N32 link columns and the N67 account columns. The
            // RAccount is therefore loaded from the same reader, without a second query.
            N32Load(reader);
            if (AccountNumberCode > 0)
            {
                _account = new RAccount(AccountNumberCode);
                _account.Load(reader);
                // Forwards renames of the account number as AccountName changes; see
                // _account_PropertyChanged.
                _account.PropertyChanged += _account_PropertyChanged;

                // For account types 1 and 21, empty extended-property XML on the account is filled
                // from the product account, so ProductAccount must be set in that case.
                if (_account.ACGN == 1 || _account.ACGN == 21)
                {
                    if (string.IsNullOrEmpty(_account.ExtendPropertiesXML.InnerXml))
                    {
                        _account.ExtendPropertiesXML = ProductAccount.ExtendPropertiesXML;
                    }
                }
       
                NotifyPropertyChanged(() => Account);
                NotifyPropertyChanged(() => AccountName);

            }
            SavedPropColl.SetDinProp(this);
        }

        void _account_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only "Name" is forwarded. Other account property changes are not re-raised here.
            switch (e.PropertyName)
            {
                case "Name":
                    {
                        RaisePropertyChanged(() => AccountName);
                    }
                    break;
            }
                      
        }

        internal void N32Load(IDataRecord row)
        {
            // Each column is copied only when it is not DBNull, so null columns keep earlier
            // values. The writes go through the property setters and raise change notifications.
            object obj = row["N32OBID"];
            if (obj != DBNull.Value)
            {
                ID = Convert.ToDecimal(obj);
            }
            obj = row["N32ACNC"];
            if (obj != DBNull.Value)
            {
                AccountNumberCode = Convert.ToDecimal(obj);
            }
            obj = row["N32ACRC"];
            if (obj != DBNull.Value)
            {
                CurrCode = Convert.ToDecimal(obj);
            }
            obj = row["N32AHCD"];
            if (obj != DBNull.Value)
            {
                this.Hashcode = obj.ToString();
            }
            obj = row["N32PHID"];
            if (obj != DBNull.Value)
            {
                this.PHID = Convert.ToDecimal(obj);
            }
            obj = row["N32SEID"];
            if (obj != DBNull.Value)
            {
                this.SEID = Convert.ToDecimal(obj);
            }
           _loaded = true;
        }





        public void Create(IRSaveProvider pConnection, bool createSubObj, bool setNew, bool loadAccount = true)
        {
            // The link is created by a database adapter. PSUBOBJ passes 1 or 0 to request
            // sub-object creation or not.
            CreateAgreeAccountAdapter2 objAdapter = new CreateAgreeAccountAdapter2(this, pConnection);
            objAdapter.PSUBOBJ = createSubObj ? 1 : 0;
            // Captured before the adapter runs and before any reload replaces the account, then
            // written onto the resulting account afterwards.
            string sMetricHashCode = _metricHashCode;
            try
            {
                objAdapter.Execute(pConnection);
                // A non-empty P_ERROR from the adapter is turned into an RGeneralException with
                // its error parameter.
                if (!string.IsNullOrEmpty(objAdapter.P_ERROR))
                {
                    throw new RGeneralException(objAdapter.P_ERROR, objAdapter.P_ERROR_PARAM);
                }
                // The new object ID has to be set before Load, because the load query selects by
                // ID.
                SetID(objAdapter.OBID);
                if (loadAccount)
                {
                    Load(pConnection);
                }
                // Marking the account and every tariff as new makes their later saves treat them
                // as inserts. The account must exist here, which is normally the case when
                // loadAccount is true.
                if (setNew)
                {
                    Account.New = true;
                    foreach (RTarif objTarif in Tariffs)
                    {
                        objTarif.New = true;
                    }
                }
                if (!string.IsNullOrEmpty(sMetricHashCode))
                {
                    Account.MetricValue = sMetricHashCode;
                }
                //сброс кеширования свойства, определяющего редактируемость счета
                isEditableNameAccount = null;
                NotifyPropertyChanged(() => IsEditableNameAccount);

            }
            catch (RGeneralException objE)
            {
                throw objE;
            }
        }
        private void deleteRefAccount(IRSaveProvider pConnection)
        {
            // Removes only the N32 row that links this agreement, the deleted account and this
            // object ID. The account itself is left in place.
            string sqlDelete = @"delete from n32 where n32.n32agid=:agid and n32.n32acnc=:acnc and n32.n32obid=:obid";

            RBaseCommand objDeleteCommand = new RBaseCommand(sqlDelete);
            objDeleteCommand.Parameters.Add("agid", Agree.ID);
            objDeleteCommand.Parameters.Add("acnc", DeletedAccount.ID);
            objDeleteCommand.Parameters.Add("obid", ID);
            //выполнение команды
            int count = pConnection.ExecuteDml(objDeleteCommand.SQL, objDeleteCommand.Parameters);
            // More than one deleted row raises an exception. Zero or one row is accepted.
            if (count > 1)
            {
                throw new Exception("Ошибка процедуры удаления ссылочного счета");
            }
        }

        protected override void VirtSave(IRSaveProvider pConnection)
        {
            try
            {
                // Order: process a pending deletion, then insert or update the link, then save
                // tariffs.
                if (DeletedAccount != null)
                {
                    // Если счет не является ссылочным, то  идёт обращение к пакету удаления
                    if (!(IsRefferenceAccount))
                    {
                        try
                        {
                            // Ordinary accounts are removed through the delete adapter by account
                            // ID. On failure the ID is stored under the "delete" key of the
                            // exception data.
                            DeleteAccountAdapter2 objDeleteAdapter = new DeleteAccountAdapter2(DeletedAccount.ID);
                            objDeleteAdapter.Execute(pConnection);
                        }
                        catch (RGeneralException e)
                        {
                            e.Data.Add("delete", DeletedAccount.ID);
                            throw e;
                        }
                    }
                    //для ссылочного 
                    else if(IsRefferenceAccount)
                    {
                        // For reference accounts only the link row is removed.
                        deleteRefAccount(pConnection);
                    }
                }
                // Inserts and updates happen only while an account is linked. After DeleteAccount
                // the code is 0, so only the deletion runs.
                if (AccountNumberCode > 0)
                {
                    //вставка---------------------------------------------
                    if (New)
                    {
                        // Если счет не является ссылочным, то  идёт обращение к пакету добавления 
                        if (!(IsRefferenceAccount))
                        {
                            // Creates without sub-objects, without reloading and without marking
                            // anything new. The in-memory objects stay as they are.
                            Create(pConnection, false, false, false);
                        }
                        //в случае ссылочного счета вставляем в n32
                        else if (IsRefferenceAccount)
                        {
                            // A new reference account is stored as an N32 link row only.
                            InsertN32AccontAdapter objAdapter = new InsertN32AccontAdapter(this, pConnection);
                            objAdapter.Execute();
                        }
                    }


                    //Обновление: если изменилась запись в N32 или изменился счет
                    if (Changed || Account.Changed)
                    {
                        //в случае ссылочного счета вставляем в n32
                        if (IsRefferenceAccount)
                        {
                            // For reference accounts the same insert adapter also handles updates.
                            // This branch can run right after an insert in the same save when
                            // either object reports changes.
                            InsertN32AccontAdapter objAdapter = new InsertN32AccontAdapter(this, pConnection);
                            objAdapter.Execute();
                        }
                        // Если счет не является ссылочным, то  идёт обращение к пакету обновления 
                        else
                        {
                            // Ordinary accounts are updated through the modify adapter.
                            ModifyAgreeAccountAdapter2 objAdapter = new ModifyAgreeAccountAdapter2(this, pConnection);
                            objAdapter.Execute(pConnection);
                        }
                    }
                }
                //если ссылочный то вставка тарифов не требуется
                if (!(this.IsRefferenceAccount))
                {
                    // Reference accounts carry no tariffs, so only ordinary accounts save them.
                    Tariffs.Save(pConnection);
                }
            }
            catch (RDBSavedException ex)
            {
                // Database save errors are flattened into one plain exception. For example, errors
                // "A" and "B" give the message "A\nB\n". The "delete" data entry is carried over,
                // or null when absent.
                object delobj=null;
                if (ex.Data.Contains("delete"))
                {
                    delobj = ex.Data["delete"];
                }
                string aggErr = "";
                foreach (IError err in ex.ErrorCollection)
                {
                    aggErr = aggErr + err.Text + "\n";
                }

                throw new Exception(aggErr) { Data = { { "delete", delobj } } };


            }
            catch (RGeneralException objE)
            {
                throw objE;
            }
        }


        public override bool NeedToSave
        {
            get
            {
                // True when the base object, the account, or any tariff needs saving. Reading
                // Tariffs here can load them from the database.
                bool NeedToSaveAccount = false;
                if (Account != null)
                {
                    NeedToSaveAccount = Account.NeedToSave;
                }
                bool need = base.NeedToSave ? base.NeedToSave : NeedToSaveAccount;
                if (Tariffs == null)
                {
                    return need;
                }
                foreach (RTarif tarif in Tariffs)
                {
                    need = need || tarif.NeedToSave;
                }

                return need;
            }
        }

        protected override IErrorCollection VirtCheckValue(string propName, object propValue)
        {
            // AccountName rules: with an account, a blank number is an error. Without an account,
            // a reference link gets a warning naming the expected type. Otherwise any value other
            // than the OpenMode placeholder is an error.
            IErrorCollection errors = base.VirtCheckValue(propName, propValue);
            switch (propName)
            {
                case "AccountName":
                    {
                        string accountName = propValue as string;
                        if (Account != null && string.IsNullOrEmpty(accountName))
                        {
                            errors.Add(new RError("TEXT", "Не задан номер счета"));
                        }
                        else if (Account == null && IsRefferenceAccount)
                        {
                            errors.Add(new RWarning("TEXT", "Не сформирован ссылочный счёт по договору! (" + ProductAccount.AccountType.Comment + ")"));
                        }
                        else if (Account == null && accountName != OpenMode)
                        {
                            errors.Add(new RError("TEXT", "Нельзя изменять номер счета если счет не открыт. "));
                        }
                    }
                    break;
                case "InterestShemaId":
                    // Applies only after setDefInterestShema has picked a schema from the tree and
                    // the current schema differs from it. The configured level "ACCSCHEMA_DEF"
                    // decides error or warning, and no level means no message. For example,
                    // current 5 against tree value 7 produces "name (5 -> 7)".
                    if (InterestSchemaIdSelectTree.HasValue && InterestShemaId != InterestSchemaIdSelectTree.Value)
                    {
                        RFunctionalityErrorLevel errorLevel = RFunctionalityErrorLevelCollectionPull.Get(RFunctionalityTypes.AgreeAccount, "ACCSCHEMA_DEF");
                        if (errorLevel != null)
                        {
                            if (errorLevel.ErrorLevel == RFunctionalityErrorLevels.Error)
                            {
                                errors.Add(new RError("TEXT", errorLevel.GetErrorMessage(AccountName + " (" + InterestShemaId + " -> " + InterestSchemaIdSelectTree + ")")));
                            }
                            else if (errorLevel.ErrorLevel == RFunctionalityErrorLevels.Warning)
                            {
                                errors.Add(new RWarning("TEXT", errorLevel.GetErrorMessage(AccountName + " (" + InterestShemaId + " -> " + InterestSchemaIdSelectTree + ")")));
                            }
                        }
                    }
                    break;
            }
            return errors;
        }

        protected override IErrorCollection VirtValidateBeforeSaving(IRSaveProvider provider)
        {
            // Adds the validation result of every schema of every tariff to the base errors.
            IErrorCollection errors = base.VirtValidateBeforeSaving(provider);
            foreach (RTarif tarif in Tariffs)
            {
                for (int i = 0; i < tarif.Shemas.Count; i++)
                {
                    errors.AddRange(tarif.Shemas[i].Validate(provider));
                }
            }
            return errors;
        }

        #endregion

        #region PublcFacadeMethods

        /// <summary>
        /// Удалить счет из договора
        /// </summary>
        /// <returns>удален ли счет</returns>
        public bool DeleteAccount()
        {


            //Если открывается всегда, то "отменяем счет" нельзя
            if (AccountType.OpenMode == ROpenAccountMode.Always && !IsRefferenceAccount)
            {
                // An account whose type always opens cannot be cancelled, unless it is a reference
                // link.
                throw new RGeneralException(new RError("L1110"));
            }

            //Если остаток не 0 -- нельзя отменить счет
            if (this.AccountRest != null && (this.AccountRest.Amount != 0 || this.AccountRest.Amount == null))
            {
                // A non-zero or null rest blocks the cancellation. A rest of 0 passes and 10
                // throws L1104. Without a rest object the check is skipped.
                throw new RGeneralException(new RError("L1104"));
            }
            string message;
            
            // Reference links are described as unlinked, ordinary accounts as closed.
            if (IsRefferenceAccount)
            {
                message = "Будет отвязан счет " + this.AccountName +
               ". Выполнить?";

            }
            else
            {
                message = "Будет закрыт счёт " + this.AccountName +
              ". Выполнить?";


            }

            // Modal WPF confirmation. Cancel leaves everything unchanged and returns false.
            MessageBoxResult objResult = MessageBox.Show(message, "Предупреждение", MessageBoxButton.OKCancel, MessageBoxImage.Question);
            if (objResult == MessageBoxResult.OK)
            {
                // Only an already saved account is recorded for deletion, and an earlier recorded
                // one is not overwritten. An unsaved new account is simply dropped.
                if (Account != null && !Account.New && DeletedAccount == null)
                {
                    DeletedAccount = this.Account;
                }
                // Clears the link. Clearing AccountType makes it re-derive on the next read.
                AccountNumberCode = 0;
                this.Account = null;
                AccountType = null;

                return true;
            }
            return false;
        }
       /// <summary>
       /// Отменить удаление
       /// </summary>
        public void CancelDeleteAccount()
        {

            // Expects DeletedAccount to be set. It restores the account and its code and clears
            // the pending deletion, so VirtSave removes nothing.
            Account = DeletedAccount;
            AccountNumberCode=Account.ID;
            DeletedAccount = null;

        }

        public void SetVirtualTables()
        {
            // Runs only for a loaded agreement. Each virtual table is cleared before being filled
            // for this link, and the N67 tables are filled only when an account exists.
            if (Agree.IsLoaded)
            {
                RAgreeAccountClearVirtualService objClearService = new RAgreeAccountClearVirtualService();
                objClearService.Execute();
                RAgreeAccountSaveVirtualService objSaveService = new RAgreeAccountSaveVirtualService(this);
                objSaveService.Execute();
                if (this.Account != null)
                {
                    N67ClearVirtualService objN68ClearService = new N67ClearVirtualService();
                    objN68ClearService.Execute();
                    N67SaveVirtualService objN68SaveService = new N67SaveVirtualService(this);
                    objN68SaveService.Execute();
                }
            }
        }
      public void getT44Tarifs()
        {
            // Reads the tariff codes defined in T44 for this product slice (AGTP), account type
            // and currency, restricted to rows with a T36 match. The :AccountName parameter
            // receives Acgn, the account type code.
            string T44SQL = @"SELECT T44AGRC as ProductID,T44ACGN as AccountName,T44ACRC as AccountCurrency, T44TSPC as TarrifId from T44, T36
                                    WHERE T44AGRC=T36AGRC 
                                    AND T44ACGN=T36ACGN
                                    AND T44ACRC=T36ACRC
                                    AND T44AGRC=:ProductID AND T44ACGN=:AccountName AND T44ACRC=:AccountCurrency";
            RBaseCommand cmd = new RBaseCommand(T44SQL); //--вытаскиваем тарифы для договора
            // A pooled connection, disposed by the using block below.
            IRSaveProvider connection = REnvironment.Current.SaveProviderPool.GetProvider();
            cmd.Parameters.Add("ProductID", this.Agree.AGTP);
            cmd.Parameters.Add("AccountName", this.Acgn);
            cmd.Parameters.Add("AccountCurrency", this.CurrCode);
            using (connection)
            using (IRDataReader reader = connection.ExecuteReader(cmd.SQL, cmd.Parameters))
            {

                while (reader.Read())
                {
                    object TarrifId = reader["TarrifId"];
                    decimal tid;
                    // A listed tariff that is already present is undeleted together with its
                    // schemas. A missing one is added as a new RTarif. Values that do not parse as
                    // decimals are skipped.
                    if (TarrifId != null && decimal.TryParse(TarrifId.ToString(), out tid))
                    {
                        RTarif objTarif;
                        if (this.Tariffs.ContainsCode(tid, out objTarif))
                        {
                            if (objTarif.Deleted)
                            {
                                objTarif.Deleted = false;
                                foreach (RAccountShema a in objTarif.Shemas)
                                {
                                    a.Deleted = false;
                                }
                            }
                        }
                        else
                        {
                            Tariffs.Add(new RTarif(tid, this, 0));
                        }
                    }

                }
            }
            // Afterwards every tariff in the collection is undeleted along with its schemas,
            // including tariffs not returned by the query.
            foreach (RTarif a in Tariffs)
            {
                if (a.Deleted)
                {
                    a.Deleted = false;
                    foreach (RAccountShema b in a.Shemas)
                    {
                        b.Deleted = false;
                    }
                }
            }
        }
      /// <summary>
      ///Инициализация схемы начисления %%
      ///(процентная ставка - список выбора значения для проведения учетных операций)
      /// </summary>
      /// <returns>Текущая схема / null</returns>
        private RAccountShema getInterestShema()
        {
            try
            {
                RAccountShema Result = null;
                // Tariff code 1 holds the interest schemas. The result is the schema valid on the
                // operational date, or null when tariff 1 is absent.
                RTarif objCurTarif = this.Tariffs.GetTarif(1);
                if (objCurTarif != null)
                {
                    Result = objCurTarif.GetAccountShema(REnvironment.Current.OperDate);
                }
                return Result;
            }
            catch (RGeneralException objE)
            {
                throw objE;
            }
            catch (Exception objEx)
            {
                throw objEx;
            }
        }

        /// <summary>
        /// Специальный метод для установки процентной ставки.(Результат значение в списке выбора "Процентная ставка")
        /// Установка значения процентной ставки по счету
        /// </summary>
        /// <param name="value"> значение процентной ставки  </param>
        public void setInterestShema(decimal value)
        {
            // Nothing happens when the current schema already has this ID. With no current schema
            // a new one is always added.
            if (this.InterestShema == null || (this.InterestShema != null && this.InterestShema.ID != value))
            {
                DateTime? StartDate = REnvironment.Current.OperDate;
                DateTime? EndDate = null;    
                RTarif objTarif = Tariffs.GetTarif(1);
                if (this.InterestShema != null)
                {
                    // A schema that started on the operational date is replaced. The new one
                    // inherits its start and end dates, and the old one is removed from tariff 1
                    // (marked Deleted first when already saved). Otherwise an open-ended old
                    // schema is closed on the day before. For example, if today is day D, it ends
                    // on D-1 and the new schema starts on D with no end.
                    if (InterestShema.StartDate == StartDate)
                    {
                        StartDate = this.InterestShema.StartDate;
                        EndDate = this.InterestShema.EndDate;
                        if (this.InterestShema.New)
                        {
                            objTarif.Shemas.Remove(this.InterestShema);
                        }
                        else
                        {
                            this.InterestShema.Deleted = true; //--отмечаем схему как удаленную...
                            objTarif.Shemas.Remove(this.InterestShema);
                        }

                    }
                    else
                    {
                        if (this.InterestShema.EndDate == null)
                        {
                            this.InterestShema.EndDate = REnvironment.Current.OperDate.AddDays(-1);
                        }
                    }
                }
                
                    // Tariff 1 is created when absent. When a current schema existed, the tariff
                    // was already required above.
                    if (objTarif == null) //тариф не найден создаем
                    {
                       objTarif = new RTarif(1, this, null);
                        Tariffs.Add(objTarif);
                    }    
                    RAccountShema objNewSchema = new RAccountShema(objTarif, value, true);
                    objNewSchema.StartDate = StartDate;
                    objNewSchema.EndDate = EndDate;
                   
                    objTarif.Shemas.Add(objNewSchema);

                // Assigned to the field, bypassing the InterestShema setter, so no notification
                // fires and interestShemaId is left to the caller. The rate is then recomputed for
                // the new schema.
                _interestShema = objNewSchema;
                _interest = GetInterest();
            }
        }

        //проставление схемы начисления сумм
        public void setReducedInterestShema(decimal value)
        {
            // The ID check runs against the current schema of tariff -1, where the new schema
            // goes. No earlier schema is closed and no end date is set.
            RTarif objReducedTarif = Tariffs.GetTarif(-1);
            // Only the schema valid on the operational date is compared against the requested ID.
            RAccountShema objReducedShema = objReducedTarif == null ? null : objReducedTarif.GetAccountShema(REnvironment.Current.OperDate);
            if (objReducedShema == null || objReducedShema.ID != value)
            {
                DateTime? StartDate = REnvironment.Current.OperDate;

                // Looked up again and created when absent, so the first call also builds the
                // tariff. The new schema starts on the operational date with no end date.
                RTarif CommissionTarif =  Tariffs.GetTarif(-1);
                if(CommissionTarif==null)
                {
                    CommissionTarif = new RTarif(-1, this, null);
                    Tariffs.Add(CommissionTarif);
                }
                RAccountShema NewSchema = new RAccountShema(CommissionTarif, value, true);
                NewSchema.StartDate = StartDate;
                
                CommissionTarif.Shemas.Add(NewSchema);
            }
        }


        //Id установленной в дереве схемы
        private decimal? InterestSchemaIdSelectTree { get; set; }

        /// <summary>
        /// Попытка установить процентную ставку из дерева.
        /// </summary>
        /// <param name="OPID"></param>
        public void setDefInterestShema(decimal OPID)
        {
            // Virtual tables are refreshed before the selection tree is evaluated.
            this.SetVirtualTables();
            // Applies only when the agreement state is 0, the product account has a selection
            // tree, and schema linking at opening is not disabled.
            if (Agree.StateID == 0 && ProductAccount.InterestSchemaSelectTree != null && !ProductAccount.IsDisableLinkSchemaOnOpeningContract)
            {
                decimal? ID = this.ID;

                // For example, OPID 12 gives the filter "OPID=12".
                string strFilter = "OPID=" + OPID;

                RNamedListOfChoiceResultAvailableValue listRes = ProductAccount.InterestSchemaSelectTree.GetResultByTree(ID, strFilter);

                if (listRes != null)
                {
                    // The tree result is remembered so VirtCheckValue can later report a manual
                    // change. Setting InterestShemaId then replaces the schema.
                    InterestSchemaIdSelectTree = Convert.ToDecimal(listRes.Code);
                    InterestShemaId = Convert.ToDecimal(listRes.Code);
                }
                else
                {
                    // With no tree result the schema ID is set to 0, and any earlier tree value is
                    // kept.
                    this.InterestShemaId = 0;
                }

            }
        }

        /// <summary>
        /// Формирует описание процентной ставки по счету на определенную дату (на одну дату после даты заключения клиром договора)
        /// </summary>
        /// <param name="dt">Дата для формирования описания процентной ставки</param>
        /// <returns></returns>
        public string GetInteretRateDesc(DateTime? dt, IRSaveProvider conn = null)
        {


            // Two database functions: one describes the rate of an actual account, the other the
            // rate defined by the product slice.
            string sql = @"select interest.RATE_DESC(:P_ACNC, :P_FOR_DATE, :P_AGREE_SUM, :P_INSC, 0, :P_TSPC) from dual";
            string productSliceSql = @"select interest.RATE_AGTP_ACGN_DESC(:P_AGTP, :P_ACGN, :P_CURC, :P_DTEF, :P_DTEX, :P_FOR_DATE ,:P_AGREE_SUM , :P_INSC, 0, :P_TSPC) from dual";

            DateTime? date = null;

            // Without a date, the day after the agreement activation date is used. If there is no
            // activation date either, null is passed.
            if (dt == null)
            {
                if (Agree.AgreeActivateDate != null)
                {
                    date = Agree.AgreeActivateDate;
                    dt = Agree.AgreeActivateDate.Value.AddDays(1);
                }
            }

            // Schema ID 1 is sent when no schema is set.
            decimal obid = InterestShema == null ? 1 : InterestShema.ID;

            RBaseCommand objCommand;

            // A new agreement, or one without an account, is described from the product slice.
            if (Agree.New || Account == null)
            {
                objCommand = new RBaseCommand(productSliceSql);
                objCommand.Parameters.Add("P_AGTP", Agree.AGTP);
                objCommand.Parameters.Add("P_ACGN", ProductAccount.AccountType.ID);
                objCommand.Parameters.Add("P_CURC", ProductAccount.CurrencyID);
                objCommand.Parameters.Add("P_DTEF", Agree.AgreeActivateDate);
                objCommand.Parameters.Add("P_DTEX", Agree.AgreeDeActivateDate);
                objCommand.Parameters.Add("P_FOR_DATE", dt);
                objCommand.Parameters.Add("P_AGREE_SUM", Agree.SumMIND);
                objCommand.Parameters.Add("P_INSC", obid);
                objCommand.Parameters.Add("P_TSPC", 1);
            }
            else
            {
                objCommand = new RBaseCommand(sql);
                objCommand.Parameters.Add("P_ACNC", Account.ID);
                objCommand.Parameters.Add("P_FOR_DATE", dt);
                objCommand.Parameters.Add("P_AGREE_SUM", Agree.SumMIND);
                objCommand.Parameters.Add("P_INSC", obid);
                objCommand.Parameters.Add("P_TSPC", 1);
            }

            // Without a connection, a pooled one is opened and disposed here. A caller's
            // connection is used as is and stays open.
            if (conn == null)
            {
                using (IRSaveProvider objConnecion = REnvironment.Current.SaveProviderPool.GetProvider())
                {
                    using (var objReader = objConnecion.ExecuteReader(objCommand.SQL, objCommand.Parameters))
                    {
                        if (objReader.Read())
                        {
                            if (objReader[0] != DBNull.Value)
                            {
                                object obj = objReader[0];
                                if (obj != DBNull.Value)
                                {
                                    return obj.ToString();
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                using (var row = conn.ExecuteReader(objCommand.SQL, objCommand.Parameters))
                {
                    if (row.Read())
                    {
                        if (row[0] != DBNull.Value)
                        {
                            object obj = row[0];
                            if (obj != DBNull.Value)
                            {
                                return obj.ToString();
                            }
                        }
                    }
                }
            }

            // Null when no row comes back or the value is DBNull.
            return null;
        }


        /// <summary>
        /// Формирует числовое значение процентной ставки по счету на текущую дату.
        /// </summary>
        /// <param name="conn">Соединение; если не задано, берется из пула</param>
        /// <returns></returns>
        public decimal? GetInterest(IRSaveProvider conn = null)
        {
            // Schema ID 1 is used when no schema is set. ID 0, the "not set" entry, returns null
            // without any query.
            decimal obid = InterestShema == null ? 1 : InterestShema.ID;
            
            //задаем строковое описание
            if (obid != 0)
            {

                string sql = @"select interest.RATE_DESC(:P_ACNC, :P_FOR_DATE, :P_AGREE_SUM, :P_INSC, 0, :P_TSPC) from dual";
                string productSliceSql = @"select interest.RATE_AGTP_ACGN_DESC(:P_AGTP, :P_ACGN, :P_CURC, :P_DTEF, :P_DTEX, :P_FOR_DATE ,:P_AGREE_SUM , :P_INSC, 0, :P_TSPC) from dual";
                string agreeSql = @"select interest.rate_acgn_desc(:P_AGID, :P_ACGN, :P_CURC, :P_FOR_DATE ,:P_AGREE_SUM , :P_INSC, 0, :P_TSPC) from dual";

                DateTime? date = null;
                DateTime? dt = null;

                // The rate is asked for the day after the operational date, and only when the
                // agreement has an activation date. Otherwise the date parameter is null.
                if (Agree.AgreeActivateDate != null)
                {
                    date = REnvironment.Current.OperDate;
                    dt = date.Value.AddDays(1);
                }

                RBaseCommand objCommand;

                // Query choice: a new agreement uses the product slice. An existing agreement
                // without an account uses the agreement ID, account type and currency. Otherwise
                // the actual account is used.
                if (Agree.New)
                {
                    objCommand = new RBaseCommand(productSliceSql);
                    objCommand.Parameters.Add("P_AGTP", Agree.AGTP);
                    objCommand.Parameters.Add("P_ACGN", ProductAccount.AccountType.ID);
                    objCommand.Parameters.Add("P_CURC", ProductAccount.CurrencyID);
                    objCommand.Parameters.Add("P_DTEF", Agree.AgreeActivateDate);
                    objCommand.Parameters.Add("P_DTEX", Agree.AgreeDeActivateDate);
                    objCommand.Parameters.Add("P_FOR_DATE", dt);
                    objCommand.Parameters.Add("P_AGREE_SUM", Agree.SumMIND);
                    objCommand.Parameters.Add("P_INSC", obid);
                    objCommand.Parameters.Add("P_TSPC", 1);
                }
                else if (Account == null)
                {
                    objCommand = new RBaseCommand(agreeSql);
                    objCommand.Parameters.Add("P_AGID", Agree.ID);
                    objCommand.Parameters.Add("P_ACGN", ProductAccount.AccountType.ID);
                    objCommand.Parameters.Add("P_CURC", ProductAccount.CurrencyID);
                    objCommand.Parameters.Add("P_FOR_DATE", dt);
                    objCommand.Parameters.Add("P_AGREE_SUM", Agree.SumMIND);
                    objCommand.Parameters.Add("P_INSC", obid);
                    objCommand.Parameters.Add("P_TSPC", 1);
                }
                else
                {
                    objCommand = new RBaseCommand(sql);
                    objCommand.Parameters.Add("P_ACNC", Account.ID);
                    objCommand.Parameters.Add("P_FOR_DATE", dt);
                    objCommand.Parameters.Add("P_AGREE_SUM", Agree.SumMIND);
                    objCommand.Parameters.Add("P_INSC", obid);
                    objCommand.Parameters.Add("P_TSPC", 1);
                }

                if (conn == null)
                {
                    using (IRSaveProvider objConnecion = REnvironment.Current.SaveProviderPool.GetProvider())
                    {
                        using (var objReader = objConnecion.ExecuteReader(objCommand.SQL, objCommand.Parameters))
                        {
                            if (objReader.Read() && objReader[0] != DBNull.Value)
                            {
                                object obj = objReader[0];
                                // Setting the description raises its change notification. An empty
                                // description yields null.
                                InterestDesc = obj.ToString();

                                if (String.IsNullOrEmpty(InterestDesc))
                                {
                                    return null;
                                }

                                // Only the leading run of digits is parsed. A description starting
                                // with "12" gives 12, and one starting with a non-digit gives 0.
                                Regex re = new Regex(@"^\d+");

                                string s = re.Match(InterestDesc).Value;

                                decimal result;

                                decimal.TryParse(s, out result);

                                return result;
                            }
                        }
                    }
                }
                else
                {
                    // Same query and parsing on the caller's connection.
                    using (var row = conn.ExecuteReader(objCommand.SQL, objCommand.Parameters))
                    {
                        if (row.Read() && row[0] != DBNull.Value)
                        {

                            object obj = row[0];
                            InterestDesc = obj.ToString();
             
                            if (String.IsNullOrEmpty(InterestDesc))
                            {
                                return null;
                            }

                            Regex re = new Regex(@"^\d+");

                            string s = re.Match(InterestDesc).Value;

                            decimal result;

                            decimal.TryParse(s, out result);

                            return result;

                        }
                    }
                }
            }

            // Null also when the query returns no row or DBNull.
            return null;
        }

        #region метод ReformAccountNumber (реформирование номера счета)

        /// <summary>
        /// Реформирование номера счета
        /// </summary>
        public void ReformAccountNumber(IRSaveProvider connection,string pan,decimal AgreeId_MainLink)
        {
            try
            {
                 // The product account's number template is copied onto the account's type. An
                 // empty template aborts with L1001.
                 Account.AccountType.AccountNumberTemplate  = this.ProductAccount.AccountNumTemplate;
                 if (string.IsNullOrEmpty(Account.AccountType.AccountNumberTemplate))
                {
                    throw new RGeneralException(new RError("L1001", "шаблона счета"));
                }

                 RAccountService objService = Account.GetAccountService();         
                 string AccountName = string.Empty;

                 // Takes the name of the first agreement account of type 1 or 21 that does not
                 // reference another contract. It stays empty if there is none.
                 foreach (RAgreeAccount _acc in this.Agree.АgreeAccountCollection)
                 {
                     if (_acc.Acgn == 1 || _acc.Acgn == 21)
                     {
                         if (!_acc.ProductAccount.IsReferenceToAnotherContractAccount)
                         {
                             AccountName = _acc.Name;
                             break;
                         }
                     }
                 }


                 // The risk group comes from a credit agreement and is 0 for other agreement
                 // kinds.
                 decimal RiskGroupCode = 0;

                 RCreditAgreeBase CredAgree = this.Agree as RCreditAgreeBase;

                 if (CredAgree != null)
                 {
                     RiskGroupCode = CredAgree.RiskGroupCode;
                 }



                 // Loads the template variables. Null special conditions are passed as 0.
                 objService.fSetVarSH(this.ProductAccount.AccountNumTemplate, //шаблон
                                         this.Agree.LegalUnitCode,
                                         this.Agree.AGTP, //срез в бпе
                                         this.Agree.OwnerID,//--кто собственник
                                         pan,//параметр панели управления 
                                         this.Agree.JuridicalAgreementID,//-- номер договора 
                                         AccountName,//--имя счета
                                         this.Agree.OwnerID,
                                         this.Agree.BankProduct.SpecialConditions.Value  == null ? 0 : Convert.ToDecimal(this.Agree.BankProduct.SpecialConditions.Value), // особые условия по договору
                                         RiskGroupCode,
                                         this.Agree.BankProduct.GroupID,
                                         this.Agree.CURC,
                                         AgreeId_MainLink);

                 Account.BalanceAccountNumber = ProductAccount.BalanceAccountNumber;

                 DateTime? dt = this.Account.ValueDate;

                 // Passes the account, agreement, account type, consolidated account and
                 // department attributes to the service. Consolidated fields become empty strings
                 // when there is none, and the agreement activation date must be set.
                 objService.SetParamSBCD(connection, //connection
                                         Account.ID, //SBCD-- 
                                         this.Account.Name, //номер счета
                                         Account.SettlementBank.ID, //SBNKC--
                                         Account.DebetSummControl, //SDBA--
                                         Account.CreditSummControl, //SCRA--
                                         Account.ConsolidatedAccountID.HasValue ? (decimal)Account.ConsolidatedAccountID.Value : 0, //CONSACCCODE--
                                         Account.AccountProperties,
                                         this.Acgn, //--тип счета
                                         this.Agree.ID,//--ссылка на договор
                                         this.Account.Currency.ID,//--валюта счета
                                         (decimal)Account.ApplicationState,
                                         Account.CardLimitSeqNum,
                                         this.Agree.AgreeActivateDate.Value,
                                         Account.OpenEmployeeID,
                                         this.Agree.AgreeDeActivateDate,//--окончание срока действия договора
                                         Account.CloseEmployeeID,
                                         Agree.ID, //--##ID текущего договора
                                         this.Account.Comment,
                                         this.Account.ObjectTag,
                                         dt,
                                         ProductAccount.BalanceAccountNumber, //--номер балансового счета
                                         this.Agree.TypeID, //--код типа договора!
                                         this.Account.BalanceLevel1,
                                         ((IAccountType)this.Account.AccountType).CategoryCode, //--категория типа счета
                                         ((IAccountType)this.Account.AccountType).OpenMode1,
                                         ((IName)this.Account.AccountType).Name,//--наименование типа счета
                                         this.Account.AccountType.Comment,
                                         ((IAccountType)this.Account.AccountType).AccSaldoFlag,
                                         this.Account.AccountType.BalanceAccountNumber,//--- код балансового счета типа аккаунта
                                         this.Account.AccountType.Flags,//-флаги типа аккаунта
                                         ((IAccountType)this.Account.AccountType).ActivPassiv,//--актив/пассив
                                         ProductAccount.AccountNumTemplate,
                                         this.Account.ConsolidatedAccount == null ? string.Empty : ((IName)((IBaseAccount)this.Account.ConsolidatedAccount).AccountType).Name,
                                         this.Account.ConsolidatedAccount == null ? string.Empty : ((IBaseAccount)this.Account.ConsolidatedAccount).AccountType.Flags,
                                         this.Account.ConsolidatedAccount == null ? string.Empty : this.Account.ConsolidatedAccount.ID.ToString(),
                                         ((IName)(this.Agree.CreateDepartment.Bank)).Name,
                                         this.Agree.CreateDepartment.Bank.BIK,
                                         Account.Currency.ShortName,
                                         Account.Currency.CRCF,
                                         this.Agree.CreateDepartment.ID,
                                         false,
                                         this.AccountType.IsLinkToSvodAccount ? 1 : 0,
                                         "E",
                                         InterestShemaId,
                                         Agree.BankProduct.ID,
                                     this.Agree.AgreeActivateDate,
                                     this.Agree.AgreeDeActivateDate,
                                     string.Empty,
                                     ((IAccountType)this.Account.AccountType).Mask,
                                     ((IAccountType)this.Account.AccountType).TypeDescription,
                                     (decimal)(InterestShema == null ?  RTarrigFlag.NoBits : InterestShema.Flags)
                                         );

                 objService.LoadAccountParams(connection, "SANM");
                 // The account number and the service's number are cleared before generation.
                 Account.Name = string.Empty;

                 
                 objService.SetACCN(string.Empty);
                 

                 
                 objService.GenerateAccountNumber(connection);

                 // The generated number goes to the account and through the AccountName setter,
                 // which raises its change.
                 Account.Name = objService.sACCN;
                 this.AccountName = objService.sACCN;

                 // After generation the service's LinkSumm and Check steps run on the same
                 // connection.
                 objService.LinkSumm(connection);
                 objService.Check(connection);

                 // Reference links that point to the same account code get the new number too.
                 foreach (RAgreeAccount a in Agree.АgreeAccountCollection)
                 {
                     if (a.ProductAccount.ReferenceAccountTypeID != null && a.AccountNumberCode == this.AccountNumberCode)
                     {                       
                         a.AccountName = Account.Name;                                                  
                     }
                 }

            }
            catch (RGeneralException objE)
            {
                throw objE;
            }
            catch (Exception objEx)
            {
                // Service errors are rethrown unchanged. Any other failure is wrapped with a
                // message about forming the new number.
                throw new Exception("Ошибка формирования нового номера счета", objEx);
            }
        }


        #endregion

        #endregion

        #region Internal
        /// <summary>
        /// Adapter for the database service named in the attribute. It sends the account ID, the
        /// schema purpose code (1 by default) and an optional date, and receives the schema code in
        /// INS_CODE.
        /// </summary>
        [RServiceNameAttribute("INTEREST.GET_ACCOUNT_INTERST_SCHEMA", AutoAddErrorParam = false)]
        internal class RGetAccountShemaCode : RExecServiceAdapter
        {
            /// <summary>
            /// ID счета
            /// </summary>
            [RServiceProperty("ACNC")]
            public Decimal ACNC { get; private set; }
            /// <summary>
            /// Целевое назначение %% схемы для определения целевого назначения процентной ставки (1-%% ставка в списке)
            /// </summary>
            [RServiceProperty("TSPC")]
            public Decimal TSPC { get; private set; }
            /// <summary>
            /// Дата
            /// </summary>
            [RServiceProperty("P_DEND")]
            public DateTime? P_DEND { get; private set; }
            /// <summary>
            /// Код схемы %% ставки
            /// </summary>
            [RServicePropertyAttribute("INS_CODE", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
            public Decimal INS_CODE { get; set; }

            /// <summary>
            /// Конструктор
            /// </summary>
            /// <param name="T67Acnc">ID счета</param>
            public RGetAccountShemaCode(decimal T67Acnc, decimal N38Tspc = 1, DateTime? Pdate = null)
            {
                this.ACNC = T67Acnc;
                this.TSPC = N38Tspc;
                this.P_DEND = Pdate;
            }
        }
        #endregion
    }
}
